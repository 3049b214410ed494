/*
 * Records a macro for the selected key from keyboard, on-screen keyboard and mouse input, then
 * stores it and sends it to the connected device. A worker thread, started on the first OPEN,
 * waits on a ManualResetEvent and drains three ring buffers on the current Hook. It appends press
 * and release steps to the ProgKey being recorded and updates key highlights on the UI dispatcher.
 * Setting IsRecording to true clears the list, creates a new ProgKey and Hook, and releases the
 * worker; setting it to false stops the hook and copies the result into ProgList. SAVE picks the
 * new or the stored macro, writes it into the shared key table, checks the overall step total and
 * queues a header row plus one row per step in the HID device's send ring.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.XKL68
{
    /// <summary>
    /// ProgMode对话页面ViewModel
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {	
	    #region ProgModeViewModel 单实例实现
	    /// <summary>
	    /// Created on first read of Instance; the setter can replace it or set it to null, after
	    /// which the next read builds a new view model.
	    /// </summary>
	    private	static	ProgModeViewModel	mInstance	=	null;

        public static ProgModeViewModel Instance
	    {
		    get
		    {
			    if (mInstance == null)
					mInstance = new ProgModeViewModel();

			    return	mInstance;
		    }
		    set
		    {
			    mInstance = value;
		    }
	    }
	    #endregion

        /// <summary>
        /// Three on-screen buttons indexed by their AppCol, filled by LoadedCmd_Execute;
        /// InsertMouseKey picks one with the button number shifted right by one, so buttons 2 and 3
        /// both select entry 1.
        /// </summary>
        private ProgKeyboardButton[] progKey;

        /// <summary>
        /// Non-null only between the start and stop of a recording; the worker and
        /// ProgMouseCmd_Execute both check it before touching its FIFOs.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Macro stored for the selected key, read on OPEN; shown and saved when no usable new
        /// recording exists.
        /// </summary>
        private ProgKey fullProgListOut;

        /// <summary>
        /// Macro being recorded: set to null on OPEN and replaced by a new 600-slot buffer each
        /// time recording starts.
        /// </summary>
        private ProgKey fullProgListIn;

        /// <summary>
        /// Worker thread, created only by ModHook and only while this field is null, so one
        /// instance keeps one worker across page openings.
        /// </summary>
        private Thread m_pThread;

        /// <summary>
        /// Gate for the worker: set when recording starts and reset when it stops, so between
        /// recordings the worker blocks in WaitOne.
        /// </summary>
        private ManualResetEvent mHandle;

        /// <summary>
        /// Set by CLOSE and cleared by OPEN; if recording stops while it is set, the recorded steps
        /// are not copied into ProgList and the flag is cleared instead.
        /// </summary>
        private bool IsMouseWheel = false;

        public ProgModeViewModel()
        {
            // ProgList must exist before the IsRecording setter or the unload handler read
            // progList.Count.
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        #region combobox 实现

        public ObservableCollection<ProgStep> ProgList { 
	        get
	        {
		        return progList;
	        }
	        set
	        {
		        progList = value;
                OnPropertyChanged("ProgList");
	        }
        }

	    private ObservableCollection<ProgStep> progList;

        private bool isMouseHookStop = false;
        public bool IsMouseHookStop
        {	
	        get
	        {
		        return isMouseHookStop;
	        }
	        set
	        {
		        isMouseHookStop = value;
	        }
        }

        private byte isRoll = 0;
        public byte IsRoll
	    {	
		    get
		    {
			    return isRoll;
		    }
		    set
		    {
			    isRoll = value;

			    // Turning roll on restores the 30 default when the delay field is 0, for example
			    // after loading a stored macro whose rollDelay is 0.
			    if (isRoll == 1)
			    {
				    if(rollDelay == 0)
					    RollDelay = 30;
			    }

                OnPropertyChanged("IsRoll");
            }
	    }

        private byte isComboMode = 1;
        public byte IsComboMode
        {
            get
            {
                return isComboMode;
            }
            set
            {
                isComboMode = value;
                OnPropertyChanged("IsComboMode");
            }
        }

        private ushort rollDelay = 30;
	    public ushort RollDelay
	    {	
		    get
		    {
			    return rollDelay;
		    }
		    set
		    {
                // No range check here; SaveKeyRollback clamps the value to 1..6000 before storing
                // it in the macro.
                rollDelay = Convert.ToUInt16(value);

                OnPropertyChanged("RollDelay");
            }
	    }

        #region 右菜单页面
        private bool isRightOpen = false;
	    public bool IsRightOpen
	    {	
		    get
		    {
			    return isRightOpen;
		    }
		    set
		    {
			    isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
	    }
	    //------------右菜单宏设置-------------------
	    private string totalDelay = "";
        /// <summary>
        /// Text typed in the right-hand delay menu; APPLY_DELAY copies it unchanged, even when
        /// empty, into the Interval of every step after the first.
        /// </summary>
        public string TotalDelay
	    {	
		    get
		    {
			    return totalDelay;
		    }
		    set
		    {
			    totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
	    }
        #endregion

        private bool isTipShow = false;
	    public bool IsTipShow
	    {	
		    get
		    {
			    return isTipShow;
		    }
		    set
		    {
			    isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
	    }

	    private bool progFullTipShow = false;
	    /// <summary>
	    /// Raised when an event arrives after the step buffer is full; cleared when recording
	    /// stops.
	    /// </summary>
	    public bool ProgFullTipShow
	    {	
		    get
		    {
			    return progFullTipShow;
		    }
		    set
		    {
			    progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
	    }

        private bool isRecording = false;
	    public bool IsRecording
        {	
		    get
		    {
			    return isRecording;
		    }
		    set
		    {
			    // Only a real change does anything, so setting the same value twice doesn't
			    // restart the hook or reprocess the recording.
			    if (isRecording != value)
			    {
				    isRecording = value;
				    if (isRecording)
				    {
					    if (progList.Count > 0)
						    progList.Clear();

					    FullKeyProgViewModel.Instance.ProgFlagClear();

					    // 4 * 150 gives 600 slots, the same ceiling InsertMouseKey checks directly
					    // and SaveKeyRollback applies to the total over all keys.
					    ushort total_step = 4 * 150;
					    fullProgListIn = new ProgKey(total_step);

					    //通知关闭LED灯
					    if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
					    {
						    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
					    }

					    //开始录制键盘
					    hook = new Hook(HookMode.KB);
					    // The Hook is created before the gate opens, because the worker reads
					    // this.hook as soon as WaitOne returns.
					    mHandle.Set();
				    }
				    else
				    {	
						    if (hook != null)
						    {
							    // Closing the gate first makes the worker stop at WaitOne on its
							    // next pass; a pass already running keeps using its own local copy
							    // of the hook.
							    mHandle.Reset();
							    hook.HookClear();
							    hook = null;
						    }

						    //通知打开LED灯
						    if (NavigationViewModel.Instance.conn_index != -1)
						    {
							    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
							    {
								    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
							    }
						    }

						    // After a CLOSE during recording the steps are not shown or flagged;
						    // the flag is only cleared.
						    if (IsMouseWheel == false)
						    {
							    // The new recording is used only when it has steps and no more
							    // presses than releases; for example 3 downs and 2 ups falls back
							    // to the stored macro if that one has steps.
							    if (fullProgListIn.step > 0 && fullProgListIn.downCnt <= fullProgListIn.upCnt)
							    {
								    TrimIntervalTimer(); //裁剪时间
								    // The trim runs first, so ProgList and the key flags see gaps
								    // between consecutive steps rather than the raw delay values.
								    UpdateProgValues(fullProgListIn);
								    FullKeyProgViewModel.Instance.ProgFlagInit(fullProgListIn);
							    }
							    else if (fullProgListOut.step > 0)
							    {
								    UpdateProgValues(fullProgListOut);
								    FullKeyProgViewModel.Instance.ProgFlagInit(fullProgListOut);
							    }
						    }
						    else
						    {
							    IsMouseWheel = false;
						    }
						    FullKeyProgViewModel.Instance.KeyDownClear();

                            // Clearing the full-buffer tip here lets the next recording start
                            // without it.
                            ProgFullTipShow = false;
					    
				    }
                    OnPropertyChanged("IsRecording");
                }
            }
	    }
	    #endregion

	    public	RelayCommand	RightMenuOpen
	    {
		    get
		    {
			    return	rightMenuOpen;
		    }
		    set
		    {
			    rightMenuOpen	=	value;
		    }
	    }

	    private RelayCommand rightMenuOpen;

	    public void RightMenuOpen_Execute(object parameter)
	    {
            // The delay menu opens only while not recording and with steps to edit; its text
            // starts empty each time.
            if (IsRecording == false && progList.Count > 0)
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get
            {
                return progMouseCmd;
            }
            set
            {
                progMouseCmd = value;
            }
        }
        private RelayCommand progMouseCmd;
        /// <summary>
        /// The parameter's string form must be "state,button", for example "1,0", and both parts
        /// must parse as bytes or Convert throws. The entry is tagged type 1 and timed with the
        /// hook's progTim; the button goes into the row field, which workThread later passes to
        /// InsertMouseKey as the button.
        /// </summary>
        public void ProgMouseCmd_Execute(Object parameter)
        {
            if (hook != null)
            {
                String[] data = parameter.ToString().Split(',');

                byte state = Convert.ToByte(data[0]);
                byte dir_left = Convert.ToByte(data[1]);

                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = dir_left;

                // Advancing writeAddr after all four fields are filled hands the slot to the
                // worker; the modulo makes the buffer a ring of MAX_PROG_STEP slots.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
	    {
		    // The array is created once and reused; each load overwrites the entries by AppCol.
		    if (progKey == null)
		    {
			    progKey = new ProgKeyboardButton[3];
		    }

		    Grid grid = (parameter as Grid);

		    // Every child of the Grid must be a ProgKeyboardButton whose AppCol is 0, 1 or 2; any
		    // other child makes the foreach cast throw, and a larger AppCol overruns the array.
		    foreach (ProgKeyboardButton child in grid.Children)
		    {
			    progKey[(int)child.AppCol] = child;
		    }

		    IsTipShow = false;

		    // Loading the page ends by running OPEN, which loads the selected key's stored macro
		    // and starts the worker if needed.
		    PageCmd.Execute("OPEN");
	    }

	    public override void UnloadedCmd_Execute(object parameter)
	     {
		     // Stopping any recording first runs the full stop path (hook teardown, LED command,
		     // list update) before the list is cleared and roll and combo mode return to off and
		     // 1.
		     IsRecording = false;
		    if (FullKeyProgViewModel.Instance.curKey != null)
		    {
			    FullKeyProgViewModel.Instance.curKey.IsSelected = false;
		    }		     
		     if(isRightOpen)
				     IsRightOpen = false;

		     if(progList.Count > 0)
			     ProgList.Clear();
		     if(IsRoll == 1)
			     IsRoll = 0;
		     if(IsComboMode == 0)
                IsComboMode = 1;
	     }

	    public override void PageCmd_Execute(object parameter)
	    {
		    // The parameter must be a string naming a ProgModePageCmd member, matched without
		    // regard to case; any other string makes Enum.Parse throw.
		    ProgModePageCmd cmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);

		    switch (cmd)
		    {
			    case ProgModePageCmd.OPEN:
			    {
					    IsMouseWheel = false;

					    // Reads the macro of the key chosen in FullKeyProgViewModel;
					    // fullProgListIn is cleared so SAVE falls back to this one unless a new
					    // recording is made.
					    fullProgListOut = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
					    fullProgListIn = null;
					    if (fullProgListOut.step > 0)
					    {
						    UpdateProgValues(fullProgListOut);
						    // Roll and combo settings are loaded only when the stored macro has
						    // steps; otherwise the current values stay, which the unload handler
						    // has reset to roll off and combo mode 1.
						    IsRoll = fullProgListOut.isRoll;
						    RollDelay = fullProgListOut.rollDelay;
						    IsComboMode = fullProgListOut.isComboMode;
						    FullKeyProgViewModel.Instance.ProgFlagInit(fullProgListOut);
					    }

					    // The worker is started once and reused by later openings; the gate keeps
					    // it idle until recording starts.
					    if (m_pThread == null)
					    {
						    ModHook();
					    }
    
					    IsEnabled = true;
					    break;
			    }
			    case ProgModePageCmd.SAVE:
			    {
					    SaveKeyRollback();
					    break;
			    }
			    case ProgModePageCmd.CLOSE:
			    {
					    IsEnabled = false;
					    // Setting IsMouseWheel here makes a recording that stops afterwards skip
					    // copying its steps into ProgList.
					    IsMouseWheel = true;                    
					    break;
			    }
			    case ProgModePageCmd.APPLY_DELAY:
			    {
                        // The first step gets the fixed value and every later step gets the same
                        // TotalDelay text; for example five steps and "50" give 4800, 50, 50, 50,
                        // 50.
                        if (ProgList.Count > 0)
                        {
                            ProgList[0].Interval = "4800";//总时间转埋头时间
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

	    /// <summary>
	    /// 插入一个openKey动作到系统队列中
	    /// </summary>
	    private void InsertOpenKey(uint delay, int keyCode, int hwnd, bool keyCode_IsMouse)
	    {
		    // Only the low byte of hwnd is used to index VK_TO_INDEX; values beyond the table's
		    // first dimension are dropped, as are entries whose row or column is 0xFF.
		    if ((hwnd & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
		    {
			    byte row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
			    byte col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];

			    if (row != 0xFF && col != 0xFF)
			    {
				    // Recording and pkb key flags are changed on the UI thread; Invoke blocks the
				    // worker until the delegate finishes, so steps are written in FIFO order.
				    Application.Current.Dispatcher.Invoke((Action)(() =>
				    {
					    if (keyCode == (int)Hook.WParam.WM_KEYDOWN || keyCode == (int)Hook.WParam.WM_SYSKEYDOWN)
					    {
						    KeyList.EnterDetected(hwnd, ref row, ref col);
						    // A step is written only on the first press of a key; repeated presses
						    // while IsKeyDown or IsMouseDown is set add nothing. downCnt grows
						    // even when the buffer is full.
						    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
						    {

							    fullProgListIn.downCnt++;

							    if (fullProgListIn.step < fullProgListIn.interval.Length)
							    {
								    fullProgListIn.interval[fullProgListIn.step] = delay;
								    fullProgListIn.type[fullProgListIn.step] = 0;
								    fullProgListIn.keyRow[fullProgListIn.step] = row;
								    fullProgListIn.keyCol[fullProgListIn.step] = col;
								    fullProgListIn.status[fullProgListIn.step] = 1;
								    fullProgListIn.step++;
							    }
							    else
							    {
                                    ProgFullTipShow = true;
							    }

						    }

						    // Marks which source holds the key, so a release from one source is
						    // ignored while the other source still holds it.
						    if (keyCode_IsMouse)
							    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
						    else
							    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
					    }
					    else if (keyCode == (int)Hook.WParam.WM_KEYUP || keyCode == (int)Hook.WParam.WM_SYSKEYUP)
					    {
						    KeyList.EnterDetected(hwnd, ref row, ref col);

						    // A release is recorded only once both holds are gone; for example,
						    // key pressed on the keyboard and then clicked on screen: releasing
						    // the click returns early, and the keyboard release writes the up
						    // step.
						    if (keyCode_IsMouse)
						    {
								    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
								    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
								    {
									    return;
								    }
						    }
						    else
						    {
							    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
							    if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
							    {
								    return;
							    }
						    }

						    // upCnt is compared with downCnt when recording stops; the step itself
						    // is written only while the buffer has room.
						    fullProgListIn.upCnt++;

						    if (fullProgListIn.step < fullProgListIn.interval.Length)
						    {
							    fullProgListIn.interval[fullProgListIn.step] = delay;
							    fullProgListIn.type[fullProgListIn.step] = 0;
							    fullProgListIn.keyRow[fullProgListIn.step] = row;
							    fullProgListIn.keyCol[fullProgListIn.step] = col;
							    fullProgListIn.status[fullProgListIn.step] = 0;
							    fullProgListIn.step++;
						    }
						    else
						    {
                                ProgFullTipShow = true;
						    }


					    }
				    }));
			    }
		    }
	    }

	    /// <summary>
	    /// Handles clicks on the on-screen keyboard with the same press and release bookkeeping as
	    /// InsertOpenKey, but the row and column come already resolved and only IsMouseDown is set,
	    /// so a key held on the real keyboard still suppresses the release step.
	    /// </summary>
	    private void InsertAutoKey(uint delay, byte state, byte row, byte col)
	    {
		    Application.Current.Dispatcher.Invoke((Action)(() =>
		    {
			    if (state == 1)
			    {
				    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
				    {
					    fullProgListIn.downCnt++;

					    if (fullProgListIn.step < fullProgListIn.interval.Length)
					    {
						    fullProgListIn.interval[fullProgListIn.step] = delay;
						    fullProgListIn.keyRow[fullProgListIn.step] = row;
						    fullProgListIn.keyCol[fullProgListIn.step] = col;
						    fullProgListIn.status[fullProgListIn.step] = 1;
						    fullProgListIn.step++;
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
				    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
				    {
					    return;
				    }

				    fullProgListIn.upCnt++;

				    if (fullProgListIn.step < fullProgListIn.interval.Length)
				    {
					    fullProgListIn.interval[fullProgListIn.step] = delay;
					    fullProgListIn.keyRow[fullProgListIn.step] = row;
					    fullProgListIn.keyCol[fullProgListIn.step] = col;
					    fullProgListIn.status[fullProgListIn.step] = 0;
					    fullProgListIn.step++;

				    }
				    else
				    {
                        ProgFullTipShow = true;
				    }
			    }
		    }));
	    }

	    /// <summary>
	    /// Runs on the worker thread and writes fullProgListIn directly; only the progKey highlight
	    /// goes through the dispatcher. Type 1 marks a mouse step and the button number goes into
	    /// mouseButton instead of keyRow and keyCol.
	    /// </summary>
	    private void InsertMouseKey(uint delay, int state, int button)
	    {
		    if (fullProgListIn.step < 600)
		    {
			    fullProgListIn.interval[fullProgListIn.step] = delay;
			    fullProgListIn.type[fullProgListIn.step] = 1;
			    fullProgListIn.mouseButton[fullProgListIn.step] = (byte)button;
			    fullProgListIn.status[fullProgListIn.step] = (byte)state;
			    fullProgListIn.step++;
		    }
		    else
		    {
			    ProgFullTipShow = true;
		    }

		    Application.Current.Dispatcher.Invoke((Action)(() =>
		    {
			    if ((byte)state == 1)
				    progKey[(byte)button >> 1].IsMouseDown = true;
			    else
				    progKey[(byte)button >> 1].IsMouseDown = false;
		    }));
	    }

	    /// <summary>
	    /// Rebuilds ProgList with one ProgStep per step, each built from the macro and its index;
	    /// callers check step &gt; 0 first, because an empty macro throws.
	    /// </summary>
	    private void UpdateProgValues(ProgKey prog)
	    {
		    if (prog.step > 0)
		    {
			    if (ProgList.Count > 0)
				    ProgList.Clear();

			    for (int i = 0; i < prog.step; i++)
			    {
				    ProgList.Add(new ProgStep(prog, i));
			    }
		    }
		    else
		    {
			    throw new Exception("Check prog.step");
		    }
	    }

        /// <summary>
        /// 仿真时间
        /// </summary>
        private void TrimIntervalTimer()
        {
            // The loop runs backwards so each subtraction uses the previous value before it is
            // changed. For example, with four steps, [0, 100, 250, 400] becomes [0, 100, 150,
            // 150]. Index 0 is left as it is.
            for (int i = fullProgListIn.step - 1; i > 0; i--)
            {
                fullProgListIn.interval[i] = fullProgListIn.interval[i] - fullProgListIn.interval[i - 1];
            }
        }

        /// <summary>
        /// 发送编程数据
        /// </summary>
        /// <param name="prog_key">编程数据</param>
        /// <param name="phy_col">物理位置</param>
        /// <param name="phy_row">物理位置</param>
        /// <param name="prog_cmd">编程命令</param>
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
	    {
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
		    // SaveKeyRollback stores the macro in the key table before calling this, so the total
		    // includes it; the total is sent low byte first, for example 600 gives 0x58 then 0x02.
		    ushort length = FullKeyProgViewModel.Instance.UpdateAllStep(); //获取所有宏命令步数
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(length >> 0);
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(length >> 8);
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1; //第一步 更新长度
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
		    // The upper nibble carries the key's locked value and the low bit is always set; for
		    // example locked 1 gives 0x11.
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 1);

		    // Step count, roll flag, combo mode and roll delay are written only for a non-empty
		    // macro, each 16-bit value low byte first.
		    if (prog_key.step > 0)
		    {
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(prog_key.step >> 0);
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(prog_key.rollDelay >> 0);
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
		    }
		    // WaitSendBufRoom runs before writeAddr moves, so the header row is committed only
		    // after it returns; the index then wraps at 512.
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
		    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

		    int packet_cnt;
		    int data8B_cnt;
		    // Any integer modulo 1 is 0, so the first branch applies: one packet per step, each
		    // holding one entry; for example 12 steps give 12 packets with data8B_cnt 1.
		    if ((prog_key.step % 1) == 0)
		    {
			    packet_cnt = (int)prog_key.step / 1;
			    data8B_cnt = 1;
		    }
		    else
		    {
			    packet_cnt = (int)prog_key.step / 1 + 1;
			    data8B_cnt = (int)prog_key.step % 1;
		    }
		    for (int i = 0; i < packet_cnt; i++)
		    {
			    //按步传输
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
			    // Each packet repeats the packet count and its own index as little-endian 16-bit
			    // values, followed by the key position and the macro's step count.
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(packet_cnt >> 0);
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(packet_cnt >> 8);
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)data8B_cnt;
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 0);
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
			    int j_max;
			    if (((i == (packet_cnt - 1))))
			    {
				    j_max = data8B_cnt;
			    }
			    else
			    {
				    j_max = 1;//到末尾才可有不足1的情况
			    }
			    // Step data starts at byte 12 in 8-byte slots; with j_max 1 only the first slot is
			    // filled and s equals i. Only the low 16 bits of the interval are sent.
			    for (int j = 0; j < j_max; j++)
			    {
				    int s = i + j;
				    int t = j * 8;
				    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + t] = (byte)(prog_key.interval[s] >> 0);
				    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + t] = (byte)(prog_key.interval[s] >> 8);
				    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + t] = prog_key.type[s];
				    // Key steps send column then row after the type byte, mouse steps send the
				    // button; status always sits at slot offset 19.
				    if (prog_key.type[s] == 0)
				    {
					    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + t] = prog_key.keyCol[s];
					    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + t] = prog_key.keyRow[s];
				    }
				    else if(prog_key.type[s] == 1)
				    {
					    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + t] = prog_key.mouseButton[s];
				    }
				    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + t] = prog_key.status[s];
			    }
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
			    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		    }
	    }

        /// <summary>
        /// //回退到最大步骤数
        /// </summary>
        private void SaveKeyRollback()
        {
            // Does nothing without a connection. EnabledLevel is decremented first and given back
            // only when nothing was sent and the level went below zero.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                //单键宏编程
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey prog_key = null;
                // A new recording takes priority over the stored macro. Its roll delay is clamped
                // to 1..6000 whatever IsRoll is, while the stored macro's delay is clamped and
                // copied only when roll is on; for example 0 becomes 1 and 7000 becomes 6000.
                if (fullProgListIn != null && fullProgListIn.step > 0)
                {
                    fullProgListIn.isRoll = IsRoll;
                    fullProgListIn.isComboMode = IsComboMode;
                    if (RollDelay < 1)
                        RollDelay = 1;
                    if (RollDelay > 6000)
                        RollDelay = 6000;
                    fullProgListIn.rollDelay = RollDelay;
                    prog_key = fullProgListIn;
                }
                else if (fullProgListOut != null && fullProgListOut.step > 0)
                {
                    fullProgListOut.isRoll = IsRoll;
                    fullProgListOut.isComboMode = IsComboMode;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                            RollDelay = 1;
                        if (RollDelay > 6000)
                            RollDelay = 6000;
                        fullProgListOut.rollDelay = RollDelay;
                    }
                    prog_key = fullProgListOut;

                }
			    bool fullprogkey_null = false;

                if (prog_key != null && prog_key.step > 0)
                {
                    // The macro goes into the shared key table before the check, because
                    // UpdateAllStep sums over that table; if the total exceeds 600, the key is
                    // reset and nothing is sent.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
				    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog_key;
				    if (FullKeyProgViewModel.Instance.UpdateAllStep() > 600)
				    {
					    fullprogkey_null = true;
					    FullKeyProgViewModel.Instance.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
					    MessageBox.Show("总宏长度不能超过600！", "提示");
				    }
				    else
				    {
                        //模拟按键功能重置
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        //多媒体重置
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                        SendProgData(prog_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET); //传列 行
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
				    }

			    }
			    else
			    {
				    fullprogkey_null = true;
			    }

			    if (fullprogkey_null == true && MainWindowViewModel.Instance.EnabledLevel < 0)
			    {
				    MainWindowViewModel.Instance.EnabledLevel++;
			    }

            }

        }

        //HOOK键盘鼠标
        private void ModHook()
        {
            // The event starts unset, so the new thread blocks in WaitOne until the IsRecording
            // setter sets it.
            mHandle = new ManualResetEvent(false);
            m_pThread = new Thread(new ThreadStart(this.workThread));
            m_pThread.Priority = ThreadPriority.Highest;
            m_pThread.Start();
        }

        // 工作线程：从FIFO区读取数据并解析键值，通知图形界面更新动画状态
        private void workThread()
        {
            while (true)
            {
                // Blocks between recordings; while the event is set, the loop polls the rings and
                // sleeps 1 ms only when all three are empty.
                mHandle.WaitOne();
                // The field is read once into a local, so one pass works on one Hook even if
                // recording stops and the field is set to null in the middle.
                Hook hook = this.hook;

                    if (hook != null)
                    {
                        // Each pass takes at most one entry from each ring, in fixed order: hook
                        // events, on-screen keyboard clicks, then mouse clicks.
                        if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                        {
                            if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            {
						        // Type 0 entries are real keyboard events: wParam gives the press
						        // or release message and hwnd the key, with keyCode_IsMouse false
						        // so the keyboard hold flag is used.
						        this.InsertOpenKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
						        hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false
				        );
                            }
                            else
                            {
                                while (true)
                                {

                                }
                            }
                            // readAddr moves only after the entry is handled, and InsertOpenKey's
                            // Invoke has finished by then, so the slot isn't released early.
                            hook.hookFIFO.readAddr++;
                            hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                        if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                        {
						        // The stored state, row and column go straight to InsertAutoKey,
						        // which skips the VK_TO_INDEX lookup.
						        InsertAutoKey(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
							        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
							        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
							        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col
					        );
                            hook.clickKeyboardFIFO.readAddr++;
                            hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                        if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                        {
						        // The row field of a mouse-click entry carries the button number
						        // set by ProgMouseCmd_Execute.
						        InsertMouseKey(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, 
							        hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, 
							        hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                            hook.clickMouseFIFO.readAddr++;
                            hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                        //队列为空时休息1毫秒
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

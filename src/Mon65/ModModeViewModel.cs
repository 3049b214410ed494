/*
 * Lets the user remap the selected physical key to another key, a mouse button, a wheel step or a
 * pointer move, with optional turbo repetition. Opening the page clones the key's current mapping
 * into oldKey, derives its label and turbo state, tells the device to start hooking, and starts a
 * worker thread that drains keyboard events from a Hook's FIFOs. Key presses and on-screen clicks
 * overwrite oldKey and DesContent, and ModMouseCmd swaps in a mouse action. Saving copies oldKey
 * back into the program table, queues a 20-byte record in the device's send ring and reloads the
 * key view. The worker thread and the UI thread share oldKey, DesContent and the hook field.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;

namespace RenraDex.Keyboard.Mon65
{
    public class ModModeViewModel : Helpers.ViewModelBase
    {
        private static ModModeViewModel instance;
        /// <summary>
        /// The getter creates an instance on first use, and the setter can replace it. The public
        /// constructor still lets other instances exist beside this one.
        /// </summary>
        public static ModModeViewModel Instance
        {
            get { if (instance == null) instance = new ModModeViewModel(); return instance; }
            set { instance = value; }
        }
        public ModModeViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

		/// <summary>
		/// While true, __DetectKeyboard and __DetectClick return at once and drop events. Setting
		/// it raises no change notification.
		/// </summary>
		private bool _isHookStop = false;
		public bool IsHookStop
		{
			get { return _isHookStop; }
			set	{ _isHookStop = value; }
		}

		private string _desContent;
		public string DesContent
		{
			get { return _desContent; }
			set{
				_desContent = value;
				this.OnPropertyChanged("DesContent");
			}
		}

		private bool _isHot = false;
		public bool IsHot
		{
			get { return _isHot; }
			set{
				_isHot = value;
				// Every switch to turbo resets Interval to 24. The OPEN case relies on this order:
				// it sets IsHot first and then overwrites Interval with the stored value.
				if(_isHot) Interval = 24;
				this.OnPropertyChanged("IsHot");
			}
		}

		/// <summary>
		/// Turbo repeat interval. SaveCmd copies it into oldKey only when IsHot is set, and sends
		/// it as bytes 16 (low) and 17 (high).
		/// </summary>
		private UInt16 _interval = 0;
		public UInt16 Interval
		{
			get { return _interval; }
			set{
				_interval = value;
				this.OnPropertyChanged("Interval");
			}
		}

		/// <summary>
		/// Created by OPEN, and cleared then set to null by SAVE, CLOSE and unload. The worker
		/// thread copies it to a local on each pass and skips the pass while it is null.
		/// </summary>
		public Hook hook; 

		/// <summary>
		/// Working copy of the selected key's mod entry. Capture, clicks and ModMouseCmd edit only
		/// this copy, and only SaveCmd writes it back, so CLOSE leaves the program table untouched.
		/// </summary>
		private ModKey oldKey;

		#region LoadedUnloadedCmd
		/// <summary>
		/// Passes OPEN as its numeric value in string form. Enum.Parse in PageCmd_Execute accepts
		/// numeric strings.
		/// </summary>
		public override void LoadedCmd_Execute(object parameter){
            PageCmd.Execute(((int)ModModePageCmd.OPEN).ToString());
		}

		public override void UnloadedCmd_Execute(object parameter){
			if(hook != null){
				hook.HookClear();
				hook = null;
            }
			// A conn_index of -1 means no device is connected, so HOOK_ED_CMD is sent only when
			// there is one. It pairs with the HOOK_OP_CMD sent on OPEN.
			if(NavigationViewModel.Instance.conn_index != -1
				&& NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null){
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
			}
			if(FullKeyProgViewModel.Instance.curKey != null)
				FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (IsHot) IsHot = false;
            FullKeyProgViewModel.Instance.KeyDownClear();
		}
        #endregion

        #region PageCmd
        public override void PageCmd_Execute(object parameter){
            // The parameter must be a string holding a ModModePageCmd name or number, matched
            // case-insensitively. Enum.Parse throws on anything else.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true)){
                case ModModePageCmd.OPEN:
					oldKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    		// A type of 0 shows a keyboard key. Otherwise the first nonzero mouse
                    		// field picks the label, checked in the order button, wheel, X, Y. If
                    		// every field is zero, DesContent keeps its previous text.
                    		if(oldKey.type==0)
                            DesContent = KeyList.keyStr[oldKey.keyRow,oldKey.keyCol].ToString();
						else if(oldKey.mouseButton != 0)
							DesContent = KeyList.mouseStr[oldKey.mouseButton];
						else if(oldKey.mouseWheel != 0){
							// The wheel value is stored as a byte and read as signed, so 1 means
							// up and 255 (that is, -1) means down.
							if((sbyte)oldKey.mouseWheel > 0)
								DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
							else
								DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
						}
						else if(oldKey.mouseX != 0){
							// X is stored unsigned and read as Int16: 8 shows right, and 65528
							// (that is, -8) shows left. Y below works the same way, with positive
							// meaning down.
							if((Int16)oldKey.mouseX > 0)
								DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
							else
								DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
						}
						else if(oldKey.mouseY != 0){
							if((Int16)oldKey.mouseY > 0)
								DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
							else
								DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
						}
						if(oldKey.mode == (int)ModMode.TURBO){
							IsHot = true;
							Interval = oldKey.interval;
						}
						else IsHot = false;
					if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

					// The worker thread is created on the first OPEN only, and later opens reuse
					// it.
					if(thrdProgViewModel == null){
						OpenKeyboardThread();
					}
					hook = new Hook(HookMode.KB);
					// decodeSignal is a ManualResetEvent and nothing here resets it, so once set,
					// the worker keeps polling every millisecond.
					decodeSignal.Set();

                    IsEnabled = true;
                    break;
                // The hook is released before SaveCmd, so later keystrokes are no longer queued
                // for the worker while oldKey is written out.
                case ModModePageCmd.SAVE:
					if(hook != null){
						hook.HookClear();
						hook = null;
					}
                    SaveCmd();
					if(FullKeyProgViewModel.Instance.curKey != null)
                    FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case ModModePageCmd.CLOSE:
                    IsEnabled = false;
					if(hook != null){
						hook.HookClear();
						hook = null;
					}
					if(FullKeyProgViewModel.Instance.curKey != null)
						FullKeyProgViewModel.Instance.curKey.IsSelected = false;
					break;
                default:
                    break;
            }
        }

		private Helpers.RelayCommand modMouseCmd;
		public Helpers.RelayCommand ModMouseCmd
		{
			get { return modMouseCmd; }
			set { modMouseCmd = value; }
		}
		/// <summary>
		/// Marks the key as MOUSE and zeroes every mouse field, so only the one action chosen below
		/// is stored. keyRow and keyCol keep their old values. An unknown parameter leaves every
		/// field zero and the label unchanged.
		/// </summary>
		public void ModMouseCmd_Execute(object parameter){
            oldKey.type = (byte)ModeType.MOUSE;
            oldKey.mouseButton = 0;
            oldKey.mouseWheel = 0;
            oldKey.mouseY = 0;
            oldKey.mouseX = 0;
			switch(parameter.ToString()){
				case "LEFT" :
                    // Button codes 1, 2 and 4 double as indexes into mouseStr, the same lookup
                    // OPEN uses to show a stored button.
                    oldKey.mouseButton = 1;
					DesContent = KeyList.mouseStr[oldKey.mouseButton];
					break;
				case "RIGHT" :
                    oldKey.mouseButton = 2;
					DesContent = KeyList.mouseStr[oldKey.mouseButton];
					break;
				case "MID" :
                    oldKey.mouseButton = 4;
					DesContent = KeyList.mouseStr[oldKey.mouseButton];
					break;
				case "WHEEL_UP" :
                    oldKey.mouseWheel = 1;
					DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
					break;
				case "WHEEL_DOWN" :
                    // 255 reads back as -1 through the sbyte cast in OPEN, so it is shown as wheel
                    // down.
                    oldKey.mouseWheel = 255;
					DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
					break;
				case "MOUSE_UP" :
                    // 65528 is -8 as Int16, a step of 8 upward. The 8 below is the same step
                    // downward, and X follows the same rule.
                    oldKey.mouseY = 65528; 
					DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
					break;
				case "MOUSE_DOWN" :
                    oldKey.mouseY = 8; 
					DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
					break;
				case "MOUSE_LEFT" :
                    oldKey.mouseX = 65528; 
					DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
					break;
				case "MOUSE_RIGHT" :
                    oldKey.mouseX = 8; 
					DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
					break;
				default:
					break;
			}
		}
        #endregion


		#region Thread
		Thread thrdProgViewModel = null;
		ManualResetEvent decodeSignal;
		/// <summary>
		/// The signal starts unset, so the new thread blocks in WaitOne until OPEN sets it.
		/// </summary>
		private void OpenKeyboardThread(){
			decodeSignal = new ManualResetEvent(false);
			thrdProgViewModel = new Thread(new ThreadStart(DecodingFIFOFunction));
			thrdProgViewModel.Priority = ThreadPriority.BelowNormal;
			thrdProgViewModel.Start();
		}
		#endregion

		#region ViewModel
		/// <summary>键盘按下（弹起）显示</summary>
		private void __DetectKeyboard(int msg, int msgData){
			byte keyRow=0, keyCol=0;
			if(IsHookStop){
				return;
			}
			// The low byte of msgData indexes VK_TO_INDEX, which gives a row and a column. A 255
			// in either one marks an unmapped key, which is ignored. EnterDetected may then adjust
			// the row and column from the full msgData.
			if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN){
                keyRow = KeyList.VK_TO_INDEX[msgData & 0xFF, 0];
                keyCol = KeyList.VK_TO_INDEX[msgData & 0xFF, 1];
				if(keyRow!=255 && keyCol!=255 ){
					oldKey.type = (byte)ModeType.KEY;
					KeyList.EnterDetected(msgData, ref keyRow, ref keyCol);
					oldKey.keyRow = keyRow;
					oldKey.keyCol = keyCol;
					DesContent = KeyList.keyStr[keyRow, keyCol].ToString();
					// The on-screen key state is changed through the UI dispatcher. Invoke blocks
					// the worker until the change is made.
					Application.Current.Dispatcher.Invoke(() => {
						FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = true;
					});
				}
			}
			else if(msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP){
                    // A release only clears the highlight. The captured mapping in oldKey stays as
                    // set by the press.
                    keyRow = KeyList.VK_TO_INDEX[msgData & 0xFF, 0];
                    keyCol = KeyList.VK_TO_INDEX[msgData & 0xFF, 1];
					if(keyRow!=255 && keyCol!=255 ){
						KeyList.EnterDetected(msgData, ref keyRow, ref keyCol);
						Application.Current.Dispatcher.Invoke(() => {
							FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = false;
						});
					}
			}
		}
		/// <summary>
		/// Row and column come straight from the clicked on-screen key, with no virtual-key lookup.
		/// A state of 1 is a press and any other value a release.
		/// </summary>
		private void __DetectClick(byte state, byte row, byte col){
			if(IsHookStop){
				return;
			}
			if(state==1){
				oldKey.type = (byte)ModeType.KEY;
				oldKey.keyRow = row;
				oldKey.keyCol = col;
				DesContent = KeyList.keyStr[row, col].ToString();
				Application.Current.Dispatcher.Invoke(() => {
					FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
				});
			}else{
				Application.Current.Dispatcher.Invoke(() => {
					FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
				});
			}
		}

		private void SaveCmd(){
			// With no connected device, nothing is saved: no table change, no record and no
			// reload.
			if(NavigationViewModel.Instance.conn_index == -1)
				return;
			MainWindowViewModel.Instance.EnabledLevel -= 1;
			//编程数据写FIFO
			FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
			FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
			// Turbo takes priority. Otherwise the mapping is MOD when it points elsewhere or to
			// the mouse, and NORMAL when it maps the key to itself. Note the +1 on the row: the
			// physical key (2,5) mapped to keyRow 3, keyCol 5 counts as itself.
			if(IsHot){
				oldKey.mode = (byte)ModMode.TURBO;
				oldKey.interval = Interval;
			}
			else if(oldKey.keyCol != FullKeyProgViewModel.Instance.curPhyCol || oldKey.keyRow != FullKeyProgViewModel.Instance.curPhyRow+1 || oldKey.type == (byte)ModeType.MOUSE)
				oldKey.mode = (byte)ModMode.MOD;
			else
				oldKey.mode = (byte)ModMode.NORMAL;
			NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)KeyMode.NORMAL;
			// Stores a fresh clone, so later edits to oldKey do not reach the table.
			NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = oldKey.Clone();
			// Fills one record at writeAddr: 0 header, 1 command, 2 zero, 3–4 physical row and
			// column, 5 lock bit and key mode, 6 type, 7–8 target row and column, 9 button, 10–13
			// X and Y, 14 wheel, 15 mode, 16–17 interval, 18–19 step count.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.KEY;
			// The total step count is split little-endian, so 300 is stored as 44 in byte 18 and 1
			// in byte 19.
			UInt16 step_num = FullKeyProgViewModel.Instance.UpdateAllStep();
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(step_num);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(step_num>>8);
			// 备份键位
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
			//curstep
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] 
					= (byte)(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4  //bit4指示是否锁定
						| (byte)KeyMode.NORMAL); //普通键位(无录音无播放)
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = oldKey.type;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = oldKey.keyRow;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = oldKey.keyCol;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = oldKey.mouseButton;
			// Pointer moves are sent little-endian. For example, 65528 (0xFFF8) becomes 0xF8 and
			// then 0xFF.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(oldKey.mouseX);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(oldKey.mouseX>>8);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(oldKey.mouseY);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(oldKey.mouseY>>8);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = oldKey.mouseWheel;
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = oldKey.mode;
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(oldKey.interval);
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(oldKey.interval>>8);
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
					// The write index wraps to zero after the last slot, so the queue is used as a
					// ring of HID_SENDBUF_LEN_512 records. Advance it only after all twenty
					// bytes of the record are filled in.
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= Structs.DataLength.HID_SENDBUF_LEN_512;
			// Reloads the edited key so the page shows the stored mapping.
			FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);   //更新页面
		}

		#endregion

		#region Hook
		/// <summary>
		/// Each pass handles at most one entry from the key FIFO and one from the click FIFO, then
		/// sleeps 1 ms. A FIFO is empty when readAddr equals writeAddr. For key entries, wParam
		/// carries the message and the hwnd field carries the key data.
		/// </summary>
		private void DecodingFIFOFunction(){
			while(true){
				decodeSignal.WaitOne();
				// Taking a local copy means the whole pass uses one Hook, even if the UI thread
				// replaces the field or sets it to null meanwhile.
				Hook hook = this.hook;
				if(hook != null){
					if(hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr){
						if(hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0){
							__DetectKeyboard(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
						}else{
							while(true){
							}
						}
						// The read index moves only after the entry is handled, and it wraps to
						// zero at MAX_PROG_STEP.
						hook.hookFIFO.readAddr++;
						hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
					}
					if(hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr){
						if(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0){
							__DetectClick(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
						}else{
							while(true){
							}
						}
						// Same advance-and-wrap rule as the key FIFO, applied to click events.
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

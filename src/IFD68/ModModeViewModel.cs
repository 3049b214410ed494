/*
 * A settings page for one key's combination (mod) action: it shows and edits a working copy of the
 * key's mod, then writes it back to the cached layout and queues a 20-byte report for the
 * connected device. The page's OPEN command clones the stored mod and starts a keyboard hook. It
 * also starts a background thread, once, that drains the hook's two FIFOs into OnKeyDown and
 * OnMouseMessageReceive, which record the captured key in that copy. ModMouseCmd_Execute records a
 * mouse action in the same copy. SAVE stores it, CLOSE drops it, and unloading clears the hook and
 * the key highlights.
 */
using System;
using RenraDex.Helpers;
using System.Windows;
using System.Threading;

namespace RenraDex.Keyboard.IFD68
{
	/// <summary>
	/// Shared through the static Instance, and reads and writes state on the NavigationViewModel
	/// and FullKeyProgViewModel singletons.
	/// </summary>
	public class ModModeViewModel : ViewModelBase
	{
		/// <summary>
		/// Raises the base class change notification for the named property so bound views refresh.
		/// </summary>
		public void NOTIFY(string name) => OnPropertyChanged(name);
		private static ModModeViewModel ModModeViewModelInstance = null;
		/// <summary>
		/// Created lazily on the first get; the setter can replace the shared instance.
		/// </summary>
		public static ModModeViewModel Instance
		{
			get
			{
				if (ModModeViewModelInstance == null)
				{
					ModModeViewModelInstance = new ModModeViewModel();
				}
				return ModModeViewModelInstance;
			}
			set
			{
				ModModeViewModelInstance = value;
			}
		}

		/// <summary>
		/// Set on OPEN and set to null on SAVE, CLOSE and unload; the send thread treats null as
		/// nothing to read.
		/// </summary>
		public Hook hook;
		/// <summary>
		/// Working copy of the current key's mod, first assigned in OPEN, so the mouse command and
		/// the hook handlers need OPEN to have run first.
		/// </summary>
		private ModKey tempMod;
		private Thread sendThread;
		/// <summary>
		/// Created unsignaled in InitThread, so the send thread blocks until OPEN signals it.
		/// </summary>
		private ManualResetEvent sendEvent;

		/// <summary>
		/// Only the mouse command is wired here; the hook, thread and working copy come from OPEN.
		/// </summary>
		public ModModeViewModel()
		{
			ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
		}

		//钩子标志
		private bool _isHookStop;
		/// <summary>
		/// Both hook handlers return without doing anything while this is true; it raises no change
		/// notification.
		/// </summary>
		public bool IsHookStop
		{
			get
			{
				return _isHookStop;
			}
			set
			{
				_isHookStop = value;
			}
		}

		private string _desContent;
		public string DesContent
		{
			get
			{
				return _desContent;
			}
			set
			{
				_desContent = value;
				NOTIFY("DesContent");
			}
		}

		private bool _isHot;
		/// <summary>
		/// Setting true also forces Interval to 24, so any stored interval has to be assigned after
		/// this.
		/// </summary>
		public bool IsHot
		{
			get
			{
				return _isHot;
			}
			set
			{
				_isHot = value;
				if (_isHot == true)
				{
					Interval = 24;
				}
				NOTIFY("IsHot");
			}
		}

		private ushort _interval;
		/// <summary>
		/// Stored as two bytes of the report (bytes 16 and 17) when the mod is saved.
		/// </summary>
		public ushort Interval
		{
			get
			{
				return _interval;
			}
			set
			{
				_interval = value;
				NOTIFY("Interval");
			}
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			PageCmd.Execute("OPEN");
		}

		/// <summary>
		/// Clears the hook first so the send thread stops feeding key events, then undoes what OPEN
		/// set up on the device and the key grid.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			//在键盘钩子按下和放开之间退出界面会导致功能失效
			if (hook != null)
			{
				hook.HookClear();
				hook = null;
			}
			//退出界面时需要更改钩子命令
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
				{
					// Counterpart of the HOOK_OP_CMD sent on OPEN, sent only while a connection
					// index is set.
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
				}
			}
			if (FullKeyProgViewModel.Instance.curKey != null)
			{
				FullKeyProgViewModel.Instance.curKey.IsSelected = false;
			}
			if (IsHot == true)
			{
				IsHot = false;
			}
			// Drops any key highlights that a press left set without its release.
			FullKeyProgViewModel.Instance.KeyDownClear();
		}

		public override void PageCmd_Execute(object parameter)
		{
			// Parsing ignores case, so "open" and "OPEN" both work; a string that is not a member
			// name makes Enum.Parse throw.
			ModModePageCmd modModePageCmd = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);
			switch (modModePageCmd)
			{
				case ModModePageCmd.OPEN:
					{
						//使用新变量暂存组合键数据，点击取消后数据不被修改
						tempMod = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
						//根据组合键类型显示对应的标注
						if (tempMod.type == 0)
						{
							// Keyboard type: the label is the key name at the stored row and
							// column.
							DesContent = KeyList.keyStr[tempMod.keyRow, tempMod.keyCol].ToString();
						}
						else
						{
							// Mouse type: the first non-zero field among button, wheel, X and Y
							// picks the label; the button value is itself the index into mouseStr.
							if (tempMod.mouseButton != 0)
							{
								DesContent = KeyList.mouseStr[tempMod.mouseButton];
							}
							else if (tempMod.mouseWheel != 0)
							{
								//cast to signed.
								if ((sbyte)tempMod.mouseWheel > 0)
								{
									// Wheel is a byte read as signed, so 1 shows wheel up and 255
									// (-1) shows wheel down.
									DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
								}
								else
								{
									DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
								}
							}
							else if (tempMod.mouseX != 0)
							{
								//cast to signed.
								if ((short)tempMod.mouseX > 0)
								{
									// X is read as a signed 16-bit value: 8 shows right and 65528
									// (-8) shows left; Y follows the same rule for down and up.
									DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
								}
								else
								{
									DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
								}
							}
							else if (tempMod.mouseY != 0)
							{
								//cast to signed.
								if ((short)tempMod.mouseY > 0)
								{
									DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
								}
								else
								{
									DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
								}
							}
						}
						if (tempMod.mode == 2)
						{
							// IsHot must come before Interval, because setting IsHot to true
							// resets Interval to 24 and would overwrite the stored value.
							IsHot = true;
							Interval = tempMod.interval;
						}
						else
						{
							IsHot = false;
						}
						//进入组合键界面时修改钩子命令
						if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
						{
							// Indexes fastConnList with conn_index directly, so OPEN expects a
							// connected device to be selected.
							NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
						}
						// The thread is created once and then reused on later OPENs.
						if (sendThread == null)
						{
							InitThread();
						}
						hook = new Hook(HookMode.KB);
						// The event is manual-reset and nothing in this class resets it, so after
						// the first OPEN the send thread polls about once per millisecond.
						sendEvent.Set();
						// The captured key or mouse action goes into tempMod through the hook
						// handlers.
						IsEnabled = true;
					}
					break;
				case ModModePageCmd.SAVE:
					{
						if (hook != null)
						{
							hook.HookClear();
							hook = null;
						}
						//按了键盘录制键后点保存
						Save_Click();
						// Saving ends the edit, so the key stops showing as selected.
						if (FullKeyProgViewModel.Instance.curKey != null)
						{
							FullKeyProgViewModel.Instance.curKey.IsSelected = false;
						}
					}
					break;
				case ModModePageCmd.CLOSE:
					{

						// CLOSE discards tempMod unsaved; the next OPEN clones the stored mod
						// again.
						IsEnabled = false;
						if (hook != null)
						{
							hook.HookClear();
							hook = null;
						}
						if (FullKeyProgViewModel.Instance.curKey != null)
						{
							FullKeyProgViewModel.Instance.curKey.IsSelected = false;
						}
					}
					break;
			}
		}

		private RelayCommand _modMouseCmd;
		public RelayCommand ModMouseCmd
		{
			get
			{
				return _modMouseCmd;
			}
			set
			{
				_modMouseCmd = value;
			}
		}

		//组合键点击后触发的命令
		public void ModMouseCmd_Execute(object parameter)
		{
			// Marks the mod as mouse type; keyRow and keyCol keep their old values but are ignored
			// for this type.
			tempMod.type = 1;//鼠标类型
			//先清空鼠标
			tempMod.mouseButton = 0;
			tempMod.mouseWheel = 0;
			tempMod.mouseY = 0;
			tempMod.mouseX = 0;
			string par = parameter.ToString();
			switch(par)
			{
				case "LMB"://左键
					{
						tempMod.mouseButton = 1;
						DesContent = KeyList.mouseStr[tempMod.mouseButton];
					}
					break;
				case "RMB"://右键
					{
						tempMod.mouseButton = 2;
						DesContent = KeyList.mouseStr[tempMod.mouseButton];
					}
					break;
				case "MMB"://中键
					{
						tempMod.mouseButton = 4;
						DesContent = KeyList.mouseStr[tempMod.mouseButton];
					}
					break;
				case "WHEEL_UP":
					{
						tempMod.mouseWheel = 1;
						DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
					}
					break;
				case "WHEEL_DOWN":
					{
						// 255 is -1 as a signed byte, so the wheel scrolls down.
						tempMod.mouseWheel = 255;
						DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
					}
					break;
				case "MOUSE_UP":
					{
						// 65528 is -8 as a signed 16-bit value: a step of 8 upward, against 8
						// downward below; X uses the same pair for left and right.
						tempMod.mouseY = 65528;
						DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
					}
					break;
				case "MOUSE_DOWN":
					{
						tempMod.mouseY = 8;
						DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
					}
					break;
				case "MOUSE_LEFT":
					{
						tempMod.mouseX = 65528;
						DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
					}
					break;
				case "MOUSE_RIGHT":
					{
						tempMod.mouseX = 8;
						DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
					}
					break;
			}
		}
		//点击键盘挂钩
		private void OnMouseMessageReceive(byte a, byte b, byte d)
		{
			// Handles entries from the hook's clickKeyboardFIFO; state 1 records the row and
			// column and highlights that key, any other state only clears its highlight.
			if (IsHookStop == false)
			{
				if (a == 1)
				{
					tempMod.type = 0;//键盘类型
					tempMod.keyRow = b;
					tempMod.keyCol = d;
					DesContent = KeyList.keyStr[b, d].ToString();
					// Runs from the send thread, so the key grid is changed on the UI thread
					// through the dispatcher and waits for it to finish.
					Application.Current.Dispatcher.Invoke(new Action(delegate
					{
						FullKeyProgViewModel.Instance.pkb[b, d].IsKeyDown = true;
					}));
				}
				else
				{
					Application.Current.Dispatcher.Invoke(new Action(delegate
					{
						FullKeyProgViewModel.Instance.pkb[b, d].IsKeyDown = false;
					}));
				}
			}
		}
		//键盘挂钩
		//键盘按下
		private void OnKeyDown(int a, int b)
		{
			if (IsHookStop == false)
			{
				// Messages 256 and 260 are handled as presses and 257 and 261 as releases; any
				// other message is ignored.
				if (a == 256 || a == 260)
				{
					byte k, m;
					// The low byte of the key code picks a row and column from VK_TO_INDEX; 255 in
					// either means the key has no place in the grid and is skipped.
					k = KeyList.VK_TO_INDEX[b & 255, 0];
					m = KeyList.VK_TO_INDEX[b & 255, 1];
					if (k != 255 && m != 255)
					{
						tempMod.type = 0;//键盘类型
						// EnterDetected gets the full code b and can change k and m through ref
						// before they are used.
						KeyList.EnterDetected(b, ref k, ref m);
						tempMod.keyRow = k;
						tempMod.keyCol = m;
						DesContent = KeyList.keyStr[k, m].ToString();
						Application.Current.Dispatcher.Invoke(new Action(delegate
						{
							FullKeyProgViewModel.Instance.pkb[k, m].IsKeyDown = true;
						}));
					}
				}
				else if (a == 257 || a == 261)//键盘放开
				{
					// A release only clears the highlight; tempMod keeps the last pressed key.
					byte k, m;
					k = KeyList.VK_TO_INDEX[b & 255, 0];
					m = KeyList.VK_TO_INDEX[b & 255, 1];
					if (k != 255 && m != 255)
					{
						KeyList.EnterDetected(b, ref k, ref m);
						Application.Current.Dispatcher.Invoke(new Action(delegate
						{
							FullKeyProgViewModel.Instance.pkb[k, m].IsKeyDown = false;
						}));
					}
				}
			}
		}
		private void InitThread()
		{
			sendEvent = new ManualResetEvent(false);
			sendThread = new Thread(SendThreadProc);
			// Below-normal priority keeps the 1 ms polling loop from competing with the UI thread.
			sendThread.Priority = ThreadPriority.BelowNormal;
			sendThread.Start();
		}

		private void Save_Click()
		{
			// Without a connection index nothing is stored or queued, and the edit is lost.
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				//本次修改保存至缓存的mod中
				MainWindowViewModel.Instance.EnabledLevel--;
				// The key's program and media settings are reset before its mod is replaced.
				FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
				FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
				//热插拔组合键
				if(IsHot == true)
				{
					tempMod.mode = 2;
					tempMod.interval = Interval;
				}
				//左上组合键
				else if (tempMod.keyCol == FullKeyProgViewModel.Instance.curPhyCol && tempMod.keyRow == (FullKeyProgViewModel.Instance.curPhyRow + 1) && tempMod.type != 1)
				{
					// A keyboard mod whose key is directly below the edited one gets mode 0, e.g.
					// edited key row 2 col 5 with captured key row 3 col 5; every other non-hot
					// mod gets mode 1.
					tempMod.mode = 0;
				}
				//其他组合键
				else
				{
					tempMod.mode = 1;
				}
				//缓存改变后，将按键置成功能键，从mod模式第0个开始
				NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
				// The clone keeps later edits of tempMod from changing the stored layout.
				NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = tempMod.Clone();

				//发送组合键
				//采用产品自定义hid类型，长度为20字节，以便扩展功能，故采用buf来暂存写入
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
				// Computed after the new mod is stored in fullKeyProg.
				ushort checksum = FullKeyProgViewModel.Instance.UpdateAllStep();
				// Low byte first: a checksum of 0x1234 gives 0x34 in byte 18 and 0x12 in byte 19.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)checksum;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(checksum >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
				// The key's locked value goes into the high four bits with the low four bits zero,
				// e.g. locked 1 gives 0x10.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4 | 0);
				//组合键类型
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = tempMod.type;
				//组合键非鼠标参数
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = tempMod.keyRow;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = tempMod.keyCol;
				//鼠标参数
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = tempMod.mouseButton;
				// 16-bit values are written low byte first, so a mouseX of 65528 gives 0xF8 then
				// 0xFF.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)tempMod.mouseX;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(tempMod.mouseX >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)tempMod.mouseY;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(tempMod.mouseY >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = tempMod.mouseWheel;
				//组合键模式
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = tempMod.mode;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)tempMod.interval;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(tempMod.interval >> 8);
				// Advancing after the row is filled keeps a reader of the ring from seeing a
				// half-written row.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				// The ring has 512 rows, so index 511 wraps to 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
				// Reloads the edited key so the grid shows the saved mod.
				FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
			}

		}
		/// <summary>
		/// Runs for the life of the process; each pass takes at most one entry from each of the
		/// hook's two FIFOs.
		/// </summary>
		private void SendThreadProc()
		{
			while (true)
			{
				sendEvent.WaitOne();
				// Takes one read of the field, so a hook cleared on the UI thread during the pass
				// does not change the object in use.
				Hook hook = this.hook;
				//检查keyfifo fifo中有没有按键
				if (hook != null)
				{
					// Equal read and write indexes mean the FIFO is empty.
					if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
					{
						if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)//键盘
						{//KeyDown
							OnKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
						}
						else //鼠标
						{
							while (true)
							{
							}
						}
						hook.hookFIFO.readAddr++;
						// Both FIFOs wrap at the hook's MAX_PROG_STEP.
						hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
					}
					if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
					{
						if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)//键盘
						{//MouseMessageReceive
							OnMouseMessageReceive(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
							hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
						}
						else //鼠标
						{
							while (true)
							{
							}
						}
						hook.clickKeyboardFIFO.readAddr++;
						hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
					}
				}
				// Yields between passes so the loop does not spin a core once the event stays
				// signaled.
				Thread.Sleep(1);
			}
		}
	}
}

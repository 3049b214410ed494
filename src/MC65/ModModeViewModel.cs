/*
 * Edits the remap ("mod") stored for one physical key of a connected keyboard. OPEN loads a copy
 * of the selected key's mod, shows its description and starts a keyboard hook; a worker thread
 * drains the hook's queues. Keys pressed, on-screen keys clicked or mouse actions chosen through
 * ModMouseCmd then overwrite that working copy. SAVE picks a mode, stores a clone back into
 * NavigationViewModel's key table and queues a device record through SendModData, while CLOSE
 * drops the edits. Connection, key table, selected key and on-screen highlights are shared with
 * NavigationViewModel and FullKeyProgViewModel; the worker thread is started once and its loop has
 * no exit.
 */
using System;
using System.Threading;
using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.MC65
{
	// Token: 0x02000026 RID: 38
	public class ModModeViewModel : ViewModelBase
	{
		/// <summary>
		/// Returns the shared instance and creates it on first read; the setter can replace it, and
		/// after it is set to null the next read creates a fresh one.
		/// </summary>
		public static ModModeViewModel Instance
		{
			get
			{
				if (ModModeViewModel.modModeVm == null)
				{
					ModModeViewModel.modModeVm = new ModModeViewModel();
				}
				return ModModeViewModel.modModeVm;
			}
			set
			{
				ModModeViewModel.modModeVm = value;
			}
		}

		// Token: 0x060001D2 RID: 466 RVA: 0x0001C8C0 File Offset: 0x0001AAC0
		public ModModeViewModel()
		{
			// Mouse-action buttons in the view reach ModMouseCmd_Execute through this command,
			// with their parameter string.
			this.ModMouseCmd = new RelayCommand(new Action<object>(this.ModMouseCmd_Execute));
		}

		// Token: 0x170001A2 RID: 418
		// (get) Token: 0x060001D3 RID: 467 RVA: 0x000045DE File Offset: 0x000027DE
		// (set) Token: 0x060001D4 RID: 468 RVA: 0x000045E6 File Offset: 0x000027E6
		public bool IsHookStop
		{
			// When true, SetModStatus and ReadMouseData ignore captured events, but the worker
			// thread still drains both queues, so nothing pressed meanwhile is replayed later.
			get
			{
				return this.isHookStop;
			}
			set
			{
				this.isHookStop = value;
			}
		}

		// Token: 0x170001A3 RID: 419
		// (get) Token: 0x060001D5 RID: 469 RVA: 0x000045EF File Offset: 0x000027EF
		// (set) Token: 0x060001D6 RID: 470 RVA: 0x000045F7 File Offset: 0x000027F7
		public string DesContent
		{
			get
			{
				return this.desContent;
			}
			// Written from the worker thread as well as from the UI thread.
			set
			{
				this.desContent = value;
				this.RaisePropertyChanged("DesContent");
			}
		}

		// Token: 0x170001A4 RID: 420
		// (get) Token: 0x060001D7 RID: 471 RVA: 0x0000460B File Offset: 0x0000280B
		// (set) Token: 0x060001D8 RID: 472 RVA: 0x00004613 File Offset: 0x00002813
		public bool IsHot
		{
			get
			{
				return this.isHot;
			}
			set
			{
				this.isHot = value;
				// Turning hot mode on resets Interval to 24; OPEN then overwrites it with the
				// stored interval, so 24 only stays when the user switches it on. Turning it off
				// leaves Interval unchanged.
				if (this.isHot)
				{
					this.Interval = 24;
				}
				this.RaisePropertyChanged("IsHot");
			}
		}

		// Token: 0x170001A5 RID: 421
		// (get) Token: 0x060001D9 RID: 473 RVA: 0x0000463F File Offset: 0x0000283F
		// (set) Token: 0x060001DA RID: 474 RVA: 0x00004647 File Offset: 0x00002847
		public ushort Interval
		{
			get
			{
				return this.interval;
			}
			set
			{
				this.interval = value;
				this.RaisePropertyChanged("Interval");
			}
		}

		// Token: 0x060001DB RID: 475 RVA: 0x0000465B File Offset: 0x0000285B
		public override void LoadedCmd_Execute(object parameter)
		{
			// Loading the page runs the same path as an explicit OPEN command.
			this.PageCmd.Execute(nameof(ModModePageCmd.OPEN));
		}

		// Token: 0x060001DC RID: 476 RVA: 0x0001C910 File Offset: 0x0001AB10
		public override void UnloadedCmd_Execute(object parameter)
		{
			// Tears down what OPEN set up: the hook is cleared, HOOK_ED_CMD is sent as the
			// counterpart of the HOOK_OP_CMD sent on OPEN, and selection, hot mode and highlights
			// are dropped.
			if (this.hook != null)
			{
				this.hook.HookClear();
				this.hook = null;
			}
			// The device call is skipped when no connection is selected (conn_index -1) or its
			// device object is null.
			if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
			}
			if (FullKeyProgViewModel.Instance.curKey != null)
			{
				FullKeyProgViewModel.Instance.curKey.IsSelected = false;
			}
			if (this.IsHot)
			{
				this.IsHot = false;
			}
			// Clears on-screen key highlights that hook events may have left set.
			FullKeyProgViewModel.Instance.KeyDownClear();
		}

		// Token: 0x060001DD RID: 477 RVA: 0x0001C9D0 File Offset: 0x0001ABD0
		public override void PageCmd_Execute(object parameter)
		{
			// The parameter must be a string naming a ModModePageCmd member, matched ignoring
			// case; any other name makes Enum.Parse throw.
			switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
			{
			case ModModePageCmd.OPEN:
				// Works on a clone, so edits leave the key table untouched until SAVE writes them
				// back.
				this.modKey = NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
				// type 0 is a keyboard target described by its row and column. Otherwise the first
				// nonzero mouse field, checked as button, wheel, X, then Y, picks the text, and
				// that field's sign, read through a signed cast, picks the direction.
				if (this.modKey.type == 0)
				{
					this.DesContent = KeyList.keyStr[(int)this.modKey.keyRow, (int)this.modKey.keyCol].ToString();
				}
				else if (this.modKey.mouseButton > 0)
				{
					this.DesContent = KeyList.mouseStr[(int)this.modKey.mouseButton];
				}
				else if (this.modKey.mouseWheel > 0)
				{
					// The wheel byte 1 reads as +1 (up) and 255 as -1 (down), matching what
					// ModMouseCmd_Execute writes.
					if ((sbyte)this.modKey.mouseWheel > 0)
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_UP_INDEX];
					}
					else
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_DOWN_INDEX];
					}
				}
				else if (this.modKey.mouseX > 0)
				{
					// X holds a 16-bit value read as signed: 8 is +8 (right) and 65528 is -8
					// (left).
					if ((short)this.modKey.mouseX > 0)
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_RIGHT_INDEX];
					}
					else
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_LEFT_INDEX];
					}
				}
				else if (this.modKey.mouseY > 0)
				{
					// Y uses the same encoding: 8 means down, 65528 (-8) means up.
					if ((short)this.modKey.mouseY > 0)
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_DOWN_INDEX];
					}
					else
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_UP_INDEX];
					}
				}
				// mode 2 carries an interval. IsHot is set first because its setter writes 24 to
				// Interval, and the stored interval then replaces that.
				if (this.modKey.mode == 2)
				{
					this.IsHot = true;
					this.Interval = this.modKey.interval;
				}
				else
				{
					this.IsHot = false;
				}
				// OPEN expects conn_index to point at an entry of fastConnList; only a null device
				// object is skipped.
				if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
				}
				// The worker thread and its event are created only on the first OPEN; later opens
				// reuse them and only swap in a new hook.
				if (this.refreshThread == null)
				{
					this.OpenHookEvent();
				}
				this.hook = new Hook(HookMode.KB);
				// Signalling the manual-reset event releases the worker thread; nothing here
				// resets it, so from then on the thread keeps polling.
				this.hookEvent.Set();
				this.IsEnabled = true;
				break;
			case ModModePageCmd.SAVE:
				// Clearing the hook first means the worker thread finds no hook on its next pass
				// and stops changing modKey while it is stored and sent.
				if (this.hook != null)
				{
					this.hook.HookClear();
					this.hook = null;
				}
				this.ConfirmFun();
				if (FullKeyProgViewModel.Instance.curKey != null)
				{
					FullKeyProgViewModel.Instance.curKey.IsSelected = false;
				}
				break;
			// Discards the working copy's edits: nothing is stored or sent, the page is disabled
			// and the hook cleared.
			case ModModePageCmd.CLOSE:
				this.IsEnabled = false;
				if (this.hook != null)
				{
					this.hook.HookClear();
					this.hook = null;
				}
				if (FullKeyProgViewModel.Instance.curKey != null)
				{
					FullKeyProgViewModel.Instance.curKey.IsSelected = false;
				}
				break;
			}
		}

		// Token: 0x170001A6 RID: 422
		// (get) Token: 0x060001DF RID: 479 RVA: 0x00004679 File Offset: 0x00002879
		// (set) Token: 0x060001E0 RID: 480 RVA: 0x00004681 File Offset: 0x00002881
		public RelayCommand ModMouseCmd
		{
			get
			{
				return this.modMouseCmd;
			}
			set
			{
				this.modMouseCmd = value;
			}
		}

		// Token: 0x060001E1 RID: 481 RVA: 0x0001CDB8 File Offset: 0x0001AFB8
		public void ModMouseCmd_Execute(object parameter)
		{
			// Every mouse field is zeroed first, so only the chosen action stays nonzero, which is
			// what OPEN's first-nonzero check relies on. An unknown parameter leaves all of them
			// zero and DesContent unchanged.
			this.modKey.type = 1;//1是鼠标模式
			this.modKey.mouseButton = 0;
			this.modKey.mouseWheel = 0;
			this.modKey.mouseY = 0;
			this.modKey.mouseX = 0;
			switch (parameter.ToString())
			{
			case "LEFTBUTTONDOWN":
				// Button values 1, 2 and 4 also index KeyList.mouseStr directly.
				this.modKey.mouseButton = 1;
				this.DesContent = KeyList.mouseStr[(int)this.modKey.mouseButton];
				break;
			case "RIGHTBUTTONDOWN":
				this.modKey.mouseButton = 2;
				this.DesContent = KeyList.mouseStr[(int)this.modKey.mouseButton];
				break;
			case "MIDDLEBUTTONDOWN":
				this.modKey.mouseButton = 4;
				this.DesContent = KeyList.mouseStr[(int)this.modKey.mouseButton];
				break;
			case "WHEELUP":
				this.modKey.mouseWheel = 1;
				this.DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_UP_INDEX];
				break;
			case "WHEELDOWN":
				// 255 is -1 as a signed byte, the downward wheel step.
				this.modKey.mouseWheel = 255;
				this.DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_DOWN_INDEX];
				break;
			case "MOUSEUP":
				// 65528 is 0xFFF8, -8 as a signed 16-bit value; MOUSEDOWN uses +8.
				this.modKey.mouseY = 65528;
				this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_UP_INDEX];
				break;
			case "MOUSEDOWN":
				this.modKey.mouseY = 8;
				this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_DOWN_INDEX];
				break;
			case "MOUSELEFT":
				// Same encoding on X: -8 for left, +8 for right.
				this.modKey.mouseX = 65528;
				this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_LEFT_INDEX];
				break;
			case "MOUSERIGHT":
				this.modKey.mouseX = 8;
				this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_RIGHT_INDEX];
				break;
			}
		}

		// Token: 0x060001E2 RID: 482 RVA: 0x0001CF94 File Offset: 0x0001B194
		private void SetModStatus(int msgId, int keyValue)
		{
			// Called on the worker thread with a hooked keyboard message id and key code, taken
			// from the FIFO entry's wParam and hwnd fields.
			if (this.IsHookStop)
			{
				return;
			}
			if (msgId == Hook.WM_KEYDOWN || msgId == Hook.WM_SYSKEYDOWN)
			{
				// Only the low byte of the key code is used. VK_TO_INDEX maps it to a row and
				// column, and 255 in either means the key has no position and is ignored.
				byte b = KeyList.VK_TO_INDEX[keyValue & 255, 0];
				byte b2 = KeyList.VK_TO_INDEX[keyValue & 255, 1];
				if (b != 255 && b2 != 255)
				{
					this.modKey.type = 0;
					// EnterDetected can adjust row and column through its ref arguments. The
					// key-up path calls it too, so it clears the same cell that key-down
					// highlighted.
					KeyList.EnterDetected(keyValue, ref b, ref b2);
					// Each key-down replaces the target, so the last key pressed is what SAVE
					// stores.
					this.modKey.keyRow = b;
					this.modKey.keyCol = b2;
					this.DesContent = KeyList.keyStr[(int)b, (int)b2].ToString();
					// The highlight is changed through the dispatcher, and Invoke blocks this
					// thread until the UI thread has run it.
					Application.Current.Dispatcher.Invoke(delegate()
					{
						FullKeyProgViewModel.Instance.pkb[(int)b, (int)b2].IsKeyDown = true;
					});
					return;
				}
			}
			else if (msgId == Hook.WM_KEYUP || msgId == Hook.WM_SYSKEYUP)
			{
				// Key-up only clears the highlight; modKey keeps the key last pressed.
				byte b3 = KeyList.VK_TO_INDEX[keyValue & 255, 0];
				byte b4 = KeyList.VK_TO_INDEX[keyValue & 255, 1];
				if (b3 != 255 && b4 != 255)
				{
					KeyList.EnterDetected(keyValue, ref b3, ref b4);
					Application.Current.Dispatcher.Invoke(delegate()
					{
						FullKeyProgViewModel.Instance.pkb[(int)b3, (int)b4].IsKeyDown = false;
					});
				}
			}
		}

		// Token: 0x060001E3 RID: 483 RVA: 0x000050A4 File Offset: 0x000032A4
		private void ReadMouseData(byte state, byte row, byte col)
		{
			// Entries from clickKeyboardFIFO already carry a row and column, so no VK lookup is
			// needed here.
			if (this.IsHookStop)
			{
				return;
			}
			// Any state other than 1 is treated as a release and only clears the highlight.
			if (state == 1)//state为1为key down,0为key up
			{
				this.modKey.type = 0;
				this.modKey.keyRow = row;
				this.modKey.keyCol = col;
				this.DesContent = KeyList.keyStr[(int)row, (int)col].ToString();
				Application.Current.Dispatcher.Invoke(delegate()
				{
					FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown = true;
				});
				return;
			}
			else
			{
				Application.Current.Dispatcher.Invoke(delegate()
				{
					FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown = false;
				});
				return;
			}
		}

		// Token: 0x060001E4 RID: 484 RVA: 0x0000388D File Offset: 0x00001A8D
		private void OpenHookEvent()
		{
			// The event starts unsignalled, so the thread blocks until OPEN calls Set.
			this.hookEvent = new ManualResetEvent(false);
			this.refreshThread = new Thread(new ThreadStart(this.HookThreadProc));
			this.refreshThread.Priority = ThreadPriority.BelowNormal;
			this.refreshThread.Start();
		}

		// Token: 0x060001E5 RID: 485 RVA: 0x0001D0B8 File Offset: 0x0001B2B8
		public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
		{
			// Fills slot writeAddr of the device's send ring, then advances the slot. Byte layout:
			// 0 and 1 fixed, 2 command, 4-5 UpdateAllStep result, 6 physical row, 7 physical
			// column, 8 lock flag, 9 type, 10-15 target, 16 mode, 17-18 interval.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
			// The result is stored low byte first: 0x0123 gives byte 4 = 0x23 and byte 5 = 0x01.
			ushort value = FullKeyProgViewModel.Instance.UpdateAllStep();
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)value;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(value >> 8);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
			// locked goes into the high nibble: locked 1 gives 0x10.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[(int)phy_row, (int)phy_col].locked << 4) | 0);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;
			if (_mod_key.type == 0)//keyboard mode
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
			}
			else if (_mod_key.type == 1)//mouse mode
			{
				// X and Y go low byte first, so X 65528 (-8) becomes byte 11 = 0xF8 and byte 12 =
				// 0xFF.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)_mod_key.mouseX;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)_mod_key.mouseY;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
			}
			// Interval 24 becomes byte 17 = 24 and byte 18 = 0.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)_mod_key.interval;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);
			// writeAddr wraps at 512, so the ring has 512 slots and slot 511 is followed by 0.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		}

		// Token: 0x060001F1 RID: 497 RVA: 0x00004734 File Offset: 0x00002934
		private void ConfirmFun()
		{
			// Acts only with a connection selected; otherwise SAVE stores and sends nothing.
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				MainWindowViewModel.Instance.EnabledLevel--;
				FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
				FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
				// Mode choice: hot mode gives 2 with the current Interval. A mouse target, or any
				// key other than the key itself, gives 1. The target row is compared with the
				// physical row plus one, so physical (2,5) with keyRow 3 and keyCol 5 counts as
				// the key itself and gives 0.
				if (this.IsHot)
				{
					this.modKey.mode = 2;//快捷键模式
					this.modKey.interval = this.Interval;
				}
				else if (this.modKey.keyCol != FullKeyProgViewModel.Instance.curPhyCol || this.modKey.keyRow != FullKeyProgViewModel.Instance.curPhyRow + 1 || this.modKey.type == 1)
				{
					this.modKey.mode = 1;//组合键模式
				}
				else
				{
					this.modKey.mode = 0;//普通模式
				}
				// The key's own mode is reset to 0 and the remap is stored in mod; the stored
				// object is a clone of the working copy.
				NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
				NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mod = this.modKey.Clone();
				// The record is queued with PROG_SINGE_SET for the selected key, then ReloadKey
				// refreshes that key.
				this.SendModData(this.modKey, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
				FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
			}
		}

		// Token: 0x060001F2 RID: 498 RVA: 0x0001D518 File Offset: 0x0001B718
		private void HookThreadProc()
		{
			// Each pass takes at most one entry from each queue, with Sleep(1) between passes, so
			// a burst of events is drained gradually.
			while (true)
			{
				this.hookEvent.WaitOne();
				// hook is replaced or set to null from the UI thread, so every pass works on its
				// own copy of the reference.
				Hook hook = this.hook;
				if (hook != null)
				{
					// readAddr equal to writeAddr means the queue is empty. Entries whose type is
					// not 0 are skipped but still consumed.
					if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
					{
						if (hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].type == 0)
						{
							this.SetModStatus(hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].hwnd);
						}
						hook.hookFIFO.readAddr += 1;
						// The read index wraps at the hook's MAX_PROG_STEP: MAX_PROG_STEP - 1
						// advances to 0.
						hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
					}
					if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
					{
						if (hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].type == 0)
						{
							this.ReadMouseData(hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].col);
						}
						hook.clickKeyboardFIFO.readAddr += 1;
						hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
					}
				}
				Thread.Sleep(1);
			}
		}

		// Token: 0x04000159 RID: 345
		private static ModModeViewModel modModeVm = null;

		// Token: 0x0400015A RID: 346
		private bool isHookStop = false;

		// Token: 0x0400015B RID: 347
		private string desContent;

		// Token: 0x0400015C RID: 348
		private bool isHot = false;

		// Token: 0x0400015D RID: 349
		private ushort interval = 0;

		// Token: 0x0400015E RID: 350
		public Hook hook = null;

		/// <summary>
		/// Backing field for ModMouseCmd, set once in the constructor.
		/// </summary>
		private RelayCommand modMouseCmd;

		// Token: 0x04000168 RID: 360
		private ModKey modKey = new ModKey();

		// Token: 0x04000169 RID: 361
		private Thread refreshThread = null;

		// Token: 0x0400016A RID: 362
		private ManualResetEvent hookEvent;
	}
}

/*
 * Drives a WPF keyboard-programming page: it holds the on-screen ProgKeyboardButton grid and
 * mirrors the key settings in NavigationViewModel.Instance.fullKeyProg onto it. LoadedCmd_Execute
 * must run first, because it fills pkb, which the lock, reset and flag methods index without a
 * null check. Commands pick a key, open a mod, prog, media or layer sub-page through CurPage, or
 * switch among four memory banks. Lock and reset edit the key table, then queue one report row in
 * the HID send ring of the current connection. While a hook is active, key presses are instead
 * recorded into that hook's FIFO.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RenraDex.UserControl;
using static ObfuscatorRuntime.HiddenStrings;

namespace RenraDex.Keyboard.Pro17
{
	public class FullKeyProgViewModel : Helpers.ViewModelBase
	{
		/// <summary>
		/// Lazily created on first read. The setter can replace the shared instance, or clear it so
		/// that the next read builds a new one.
		/// </summary>
		public static FullKeyProgViewModel Instance
		{
			get
			{
				if (FullKeyProgViewModel.instance == null)
				{
					FullKeyProgViewModel.instance = new FullKeyProgViewModel();
				}
				return FullKeyProgViewModel.instance;
			}
			set
			{
				FullKeyProgViewModel.instance = value;
			}
		}

		public FullKeyProgViewModel()
		{
			// Each RelayCommand is built without a can-execute delegate here, so it only forwards
			// to its matching _Execute method.
			this.KeyLayerCmd = new Helpers.RelayCommand(new Action<object>(this.KeyLayerCmd_Execute));
			this.MemCmd = new Helpers.RelayCommand(new Action<object>(this.MemCmd_Execute));
			this.KeyCmd = new Helpers.RelayCommand(new Action<object>(this.KeyCmd_Execute));
			this.KeyUpDown = new Helpers.RelayCommand(new Action<object>(this.KeyUpDown_Execute));
		}

		/// <summary>
		/// Record takes the implicit value 2.
		/// </summary>
		public enum KBMode
		{
			Select = 1,
			Record
		}

		public Helpers.RelayCommand KeyUpDown { get; set; }

		/// <summary>
		/// Expects parameter as "state,row,col", for example "1,3,5". A missing field throws
		/// IndexOutOfRangeException, and a non-numeric field or one above 255 makes Convert.ToByte
		/// throw. Nothing happens while CurPage is null.
		/// </summary>
		public void KeyUpDown_Execute(object parameter)
		{
			if (base.CurPage != null)
			{
				// The hook is chosen in priority order: ModMode, then ProgMode, then KeyLayer. The
				// first non-null one receives the event.
				Hook hook = null;
				if (ModModeViewModel.Instance.hook != null)
				{
					hook = ModModeViewModel.Instance.hook;
				}
				else
				{
					if (ProgModeViewModel.Instance.hook != null)
					{
						hook = ProgModeViewModel.Instance.hook;
					}
					else
					{
						if (KeyLayerViewModel.Instance.hook != null)
						{
							hook = KeyLayerViewModel.Instance.hook;
						}
					}
				}
				// The split happens before the hook check because the no-hook path also reads
				// parts[0].
				string[] parts = parameter.ToString().Split(new char[]
				{
					','
				});
				if (hook != null)
				{
					byte state = Convert.ToByte(parts[0]);
					byte row = Convert.ToByte(parts[1]);
					byte col = Convert.ToByte(parts[2]);
					// One record is filled in at the current write slot, with type 0 and a delay
					// from progTim.GetDelay().
					hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].type = 0;
					hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].delay = hook.progTim.GetDelay();
					hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].state = state;
					hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].row = row;
					hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.writeAddr].col = col;
					hook.clickKeyboardFIFO.writeAddr++;
					// The write index wraps, so with MAX_PROG_STEP of 100, slot 99 is followed by
					// slot 0.
					hook.clickKeyboardFIFO.writeAddr %= hook.MAX_PROG_STEP;
				}
				else
				{
					// With no hook, the only effect is the prog page's tip. It shows when the
					// first field equals Get(19222) and hides otherwise.
					if (base.CurPage == new Uri(Get(26128), UriKind.Relative))
					{
						if (parts[0] == Get(19222))
						{
							ProgModeViewModel.Instance.IsTipShow = true;
						}
						else
						{
							ProgModeViewModel.Instance.IsTipShow = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Setting this property raises no change notification.
		/// </summary>
		public FullKeyProgViewModel.KBMode KeyMode
		{
			get
			{
				return this.keyMode;
			}
			set
			{
				this.keyMode = value;
			}
		}

		/// <summary>
		/// Picks between the two stored margins by the last character of RomVer. AltMargin always
		/// gets the other one, so the two properties swap positions. An empty RomVer makes
		/// Substring throw ArgumentOutOfRangeException.
		/// </summary>
		public Thickness FnMargin
		{
			get
			{
				string romVer = NavigationViewModel.Instance.RomVer;
				int startIndex = romVer.Length - 1;
				Thickness result;
				if (romVer.Substring(startIndex, 1) == Get(19222))
				{
					result = this.keyFnMargin;
				}
				else
				{
					result = this.keyCapsMargin;
				}
				return result;
			}
		}

		public Thickness AltMargin
		{
			get
			{
				string romVer = NavigationViewModel.Instance.RomVer;
				int startIndex = romVer.Length - 1;
				Thickness result;
				if (romVer.Substring(startIndex, 1) == Get(19222))
				{
					result = this.keyCapsMargin;
				}
				else
				{
					result = this.keyFnMargin;
				}
				return result;
			}
		}

		/// <summary>
		/// Used by KeyCmd_Execute to place the selector next to the chosen key. The setter notifies
		/// bindings on every set.
		/// </summary>
		public Thickness SelectorLocation
		{
			get
			{
				return this.selectorLocation;
			}
			set
			{
				this.selectorLocation = value;
				this.OnPropertyChanged(Get(26166));
			}
		}

		/// <summary>
		/// ShowSelector and HideSelector only write this when the value actually changes.
		/// </summary>
		public Visibility SelectorVisible
		{
			get
			{
				return this.selectorVisible;
			}
			set
			{
				this.selectorVisible = value;
				this.OnPropertyChanged(Get(21262));
			}
		}

		/// <summary>
		/// Reads the device's current bank number. MemCmd_Execute sets the value and can raise the
		/// change notification for it.
		/// </summary>
		public byte KeyMemNum
		{
			get
			{
				return NavigationViewModel.Instance.devCfg.keyMemNum;
			}
		}

		/// <summary>
		/// Rebuilds the same four-slot array on every read, so callers share one array. An active
		/// layer key is translated to app coordinates and shown by its KeyList.keyStr text; an
		/// inactive slot gets Get(26202).
		/// </summary>
		public string[] LayerKeyText
		{
			get
			{
				for (int i = 0; i < 4; i++)
				{
					if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
					{
						byte phyRow = NavigationViewModel.Instance.layer_key[i].row;
						byte phyCol = NavigationViewModel.Instance.layer_key[i].col;
						KeyList.PhyToAppIndex(ref phyRow, ref phyCol);
						this.key_data_layer_str[i] = KeyList.keyStr[(int)phyRow, (int)phyCol].ToString();
					}
					else
					{
						this.key_data_layer_str[i] = Get(26202);
					}
				}
				return this.key_data_layer_str;
			}
		}

		public bool IsLayerKeyChecked
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The parameter must be a Grid whose children are all ProgKeyboardButtons, or the cast
		/// throws InvalidCastException. If two children share AppRow and AppCol, the later one
		/// overwrites the earlier in pkb.
		/// </summary>
		public override void LoadedCmd_Execute(object parameter)
		{
			this.pkb = new ProgKeyboardButton[6, 21];
			foreach (object obj in (parameter as Grid).Children)
			{
				ProgKeyboardButton progKeyboardButton = (ProgKeyboardButton)obj;
				this.pkb[(int)progKeyboardButton.AppRow, (int)progKeyboardButton.AppCol] = progKeyboardButton;
			}
			// The key table can still be null when the page loads. The buttons are refreshed from
			// it only when it exists.
			if (NavigationViewModel.Instance.fullKeyProg != null)
			{
				this.ReloadAllKey();
			}
			base.PageCmd.Execute(Get(16800));
		}

		/// <summary>
		/// Returns the page to its idle state: no sub-page, no selection, selector hidden, no prog
		/// flags shown. pkb must already be filled, because ProgFlagClear indexes it directly.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			if (base.CurPage != null)
			{
				base.CurPage = null;
			}
			if (this.curKey != null)
			{
				this.curKey.IsSelected = false;
			}
			if (this.SelectorVisible == Visibility.Visible)
			{
				this.SelectorVisible = Visibility.Hidden;
			}
			this.ProgFlagClear();
			this.OnPropertyChanged(Get(26216));
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}

		public override void PageCmd_Execute(object parameter)
		{
			// Parsing ignores case. A string that names no FullKeyProgPageCmd makes Enum.Parse
			// throw ArgumentException.
			switch ((FullKeyProgPageCmd)Enum.Parse(typeof(FullKeyProgPageCmd), (string)parameter, true))
			{
			case FullKeyProgPageCmd.OPEN:
				this.IsEnabled = true;
				break;
			case FullKeyProgPageCmd.LOCK:
				// LOCK and RESET act on the key that KeyCmd_Execute last stored in curPhyRow and
				// curPhyCol. Each then issues the follow-up page command Get(21394).
				this.ProgKeyLock(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
				base.PageCmd.Execute(Get(21394));
				break;
			case FullKeyProgPageCmd.SELECTOR_RETURN:
				this.HideSelector();
				if (this.curKey != null)
				{
					this.curKey.IsSelected = false;
				}
				break;
			case FullKeyProgPageCmd.RESET:
				this.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
				base.PageCmd.Execute(Get(21394));
				break;
			case FullKeyProgPageCmd.MOD:
				base.CurPage = new Uri(Get(26254), UriKind.Relative);
				this.HideSelector();
				break;
			case FullKeyProgPageCmd.PROG:
				base.CurPage = new Uri(Get(26128), UriKind.Relative);
				this.HideSelector();
				break;
			case FullKeyProgPageCmd.MEDIA:
				base.CurPage = new Uri(Get(26290), UriKind.Relative);
				this.HideSelector();
				break;
			case FullKeyProgPageCmd.SUB_CLOSE_OVER:
				// SUB_CLOSE_OVER runs the same teardown as unloading the page.
				this.UnloadedCmd_Execute(null);
				break;
			}
		}

		public void KeyCmd_Execute(object parameter)
		{
			// A key becomes current only when no sub-page is open, its CurStyle is 0 and it is
			// already selected. Clicks on other buttons leave the selector unchanged.
			if (base.CurPage == null && (parameter as ProgKeyboardButton).CurStyle == 0 && (parameter as ProgKeyboardButton).IsSelected)
			{
				this.curKey = (parameter as ProgKeyboardButton);
				this.curPhyRow = this.curKey.PhyRow;
				this.curPhyCol = this.curKey.PhyCol;
				// Offsets the key centre by (+50, +28) and then by -95 on both axes. For example,
				// a key at margin (100, 60) and size 40×40 gives a centre of (120, 80), so the
				// selector goes to (75, 13).
				this.SelectorLocation = new Thickness(this.curKey.Margin.Left + this.curKey.Width / 2.0 + 50.0 - 95.0, this.curKey.Margin.Top + this.curKey.Height / 2.0 + 28.0 - 95.0, 0.0, 0.0);
				this.ShowSelector();
			}
		}

		public Helpers.RelayCommand KeyCmd { get; set; }

		/// <summary>
		/// Clears the key selection, then records which layer key was chosen. The value must
		/// convert to an int, or Convert.ToInt32 throws, before the layer sub-page opens.
		/// </summary>
		public void KeyLayerCmd_Execute(object parameter)
		{
			this.HideSelector();
			if (this.curKey != null)
			{
				this.curKey.IsSelected = false;
			}
			this.cur_layer_key_index = Convert.ToInt32(parameter);
			base.CurPage = new Uri(Get(26368), UriKind.Relative);
		}

		public Helpers.RelayCommand KeyLayerCmd { get; set; }

		/// <summary>
		/// Each bank index 0–3 accepts either of two strings. Any other string leaves the bank and
		/// fullKeyProg unchanged, but still runs the tail of the method.
		/// </summary>
		public void MemCmd_Execute(object parameter)
		{
			base.CurPage = null;
			this.HideSelector();
			// The bank can be switched before the page has loaded. Only the selection clearing
			// needs pkb; ReloadKey checks for it itself.
			if (this.pkb != null) this.KeySelectedClear();
			string @string = parameter.ToString();
			if (@string == Get(26406) || @string == Get(4800))
			{
				NavigationViewModel.Instance.devCfg.keyMemNum = 0;
				// fullKeyProg is pointed at the chosen bank's table rather than given a copy of
				// it. Later key edits therefore change that bank's table.
				NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM1;
				this.ReloadAllKey();
			}
			else if (@string == Get(26418) || @string == Get(19222))
			{
				NavigationViewModel.Instance.devCfg.keyMemNum = 1;
				NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM2;
				this.ReloadAllKey();
			}
			else if (@string == Get(90590) || @string == Get(1086))
			{
				NavigationViewModel.Instance.devCfg.keyMemNum = 2;
				NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM3;
				this.ReloadAllKey();
			}
			else if (@string == Get(90602) || @string == Get(19228))
			{
				NavigationViewModel.Instance.devCfg.keyMemNum = 3;
				NavigationViewModel.Instance.fullKeyProg = NavigationViewModel.Instance.fullKeyProgM4;
				this.ReloadAllKey();
			}
			// A parameter longer than one character bumps newTaskID. A one-character parameter
			// instead raises the Get(26460) change notification.
			if (parameter.ToString().Length > 1)
			{
				NavigationViewModel.Instance.newTaskID++;
			}
			else
			{
				base.OnPropertyChanged(Get(26460));
			}
		}

		public Helpers.RelayCommand MemCmd { get; set; }

		private void ShowSelector()
		{
			if (this.SelectorVisible != Visibility.Visible)
			{
				this.SelectorVisible = Visibility.Visible;
			}
		}

		private void HideSelector()
		{
			if (this.SelectorVisible == Visibility.Visible)
			{
				this.SelectorVisible = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Does nothing while conn_index is -1. The key table is indexed by physical row and
		/// column; the button is indexed by the app position that KeyList.PhyToAppIndex gives.
		/// </summary>
		private void ProgKeyLock(byte row, byte col)
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				MainWindowViewModel instance = MainWindowViewModel.Instance;
				int enabledLevel = instance.EnabledLevel;
				// EnabledLevel is lowered by one before the report is queued.
				instance.EnabledLevel = enabledLevel - 1;
				byte b = row;
				byte b2 = col;
				KeyList.PhyToAppIndex(ref b, ref b2);
				// Toggles locked between 0 and 1. Any other stored value is left as is, but is
				// still sent in byte 5.
				if (NavigationViewModel.Instance.fullKeyProg.key[(int)row, (int)col].locked == 1)
				{
					NavigationViewModel.Instance.fullKeyProg.key[(int)row, (int)col].locked = 0;
					this.pkb[(int)b, (int)b2].IsLocked = false;
				}
				else
				{
					if (NavigationViewModel.Instance.fullKeyProg.key[(int)row, (int)col].locked == 0)
					{
						NavigationViewModel.Instance.fullKeyProg.key[(int)row, (int)col].locked = 1;
						this.pkb[(int)b, (int)b2].IsLocked = true;
					}
				}
				// Report layout: byte 0 = 8, byte 1 = 3, byte 2 = 0, byte 3 = row, byte 4 = col,
				// byte 5 = locked shifted left 4. A lock of 1 therefore sends 16, and an unlock
				// sends 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = col;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = row;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[(int)row, (int)col].locked << 4);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				// The send ring has 512 rows. Row 511 is followed by row 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		/// <summary>
		/// Turns the key's mod entry back into a plain key whose target is the button's own app row
		/// and column. The button must exist in pkb at the mapped position.
		/// </summary>
		public void Key_ModReset(byte phyRow, byte phyCol)
		{
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.interval = 0;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mode = 0;
			byte b = phyRow;
			byte b2 = phyCol;
			KeyList.PhyToAppIndex(ref b, ref b2);
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.keyCol = this.pkb[(int)b, (int)b2].AppCol;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.keyRow = this.pkb[(int)b, (int)b2].AppRow;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseButton = 0;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseWheel = 0;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseX = 0;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mouseY = 0;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.type = 0;
		}

		/// <summary>
		/// Setting step to 0 matters because ProgFlagInit reads the step arrays only up to step.
		/// The nulled arrays are then never indexed.
		/// </summary>
		public void Key_ProgReset(byte phyRow, byte phyCol)
		{
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.isRoll = 0;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.rollDelay = 30;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.step = 0;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.interval = null;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.keyCol = null;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.keyRow = null;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.mouseButton = null;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.status = null;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].prog.type = null;
		}

		/// <summary>
		/// The media entry resets to index 1, not 0.
		/// </summary>
		public void Key_MediaReset(byte phyRow, byte phyCol)
		{
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].media.index = 1;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].media.data = 0;
			NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].media.is_up_clear = 0;
		}

		/// <summary>
		/// Only runs while connected. The key is cleared to mode 0 and unlocked, every sub-entry is
		/// reset, and the prog step total is recomputed before the report is built.
		/// </summary>
		public void ResetKey(byte phyRow, byte phyCol)
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				MainWindowViewModel instance = MainWindowViewModel.Instance;
				int enabledLevel = instance.EnabledLevel;
				instance.EnabledLevel = enabledLevel - 1;
				NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mode = 0;
				NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked = 0;
				this.Key_ModReset(phyRow, phyCol);
				this.Key_ProgReset(phyRow, phyCol);
				this.Key_MediaReset(phyRow, phyCol);
				ushort allStepTmp = this.UpdateAllStep();
				// The new step total goes into bytes 18 and 19, low byte first. For example, 300
				// is sent as 44 in byte 18 and 1 in byte 19.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)allStepTmp;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(allStepTmp >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
				// Same header as ProgKeyLock, except byte 2 is 1. Byte 5 is not written here.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = phyCol;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = phyRow;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
				// Refreshes the button. With mode 0 and mod.mode 0, it shows as Normal and
				// unlocked.
				this.ReloadKey(phyRow, phyCol);
			}
		}

		/// <summary>
		/// Sums prog.step over the 5×4 physical keys whose mode is 1, stores the total in
		/// fullKeyProg.allStep and returns it. For example, two prog keys with 10 and 25 steps give
		/// 35.
		/// </summary>
		public ushort UpdateAllStep()
		{
			ushort tmp = 0;
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					if (NavigationViewModel.Instance.fullKeyProg.key[i, j].mode == 1)
					{
						tmp += NavigationViewModel.Instance.fullKeyProg.key[i, j].prog.step;
					}
				}
			}
			NavigationViewModel.Instance.fullKeyProg.allStep = tmp;
			return tmp;
		}

		/// <summary>
		/// Walks the 5×4 physical grid, 20 keys in all. ReloadKey maps each key to its button.
		/// </summary>
		private void ReloadAllKey()
		{
			for (byte phyRow = 0; phyRow < 5; phyRow += 1)
			{
				for (byte phyCol = 0; phyCol < 4; phyCol += 1)
				{
					this.ReloadKey(phyRow, phyCol);
				}
			}
		}

		/// <summary>
		/// KeySelectedClear, KeyDownClear and ProgFlagClear each sweep the full 6×21 app grid,
		/// skipping empty slots.
		/// </summary>
		public void KeySelectedClear()
		{
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 21; j++)
				{
					if (this.pkb[i, j] != null)
					{
						this.pkb[i, j].IsSelected = false;
					}
				}
			}
		}

		public void KeyDownClear()
		{
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 21; j++)
				{
					if (this.pkb[i, j] != null)
					{
						this.pkb[i, j].IsKeyDown = false;
					}
				}
			}
		}

		public void ProgFlagClear()
		{
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 21; j++)
				{
					if (this.pkb[i, j] != null)
					{
						this.pkb[i, j].ProgFlagVisible = false;
					}
				}
			}
		}

		/// <summary>
		/// Marks the button of every step whose type is 0. keyRow and keyCol are used directly as
		/// pkb indexes, so they are app coordinates.
		/// </summary>
		public void ProgFlagInit(ProgKey progKey)
		{
			for (int i = 0; i < (int)progKey.step; i++)
			{
				int col = (int)progKey.keyCol[i];
				int row = (int)progKey.keyRow[i];
				if (progKey.type[i] == 0 && this.pkb[row, col] != null)
				{
					this.pkb[row, col].ProgFlagVisible = true;
				}
			}
		}

		/// <summary>
		/// Skips quietly if the page has not loaded, there is no button at the mapped position, or
		/// no key table is set.
		/// </summary>
		public void ReloadKey(byte phyRow, byte phyCol)
		{
			byte appRow = phyRow;
			byte appCol = phyCol;
			KeyList.PhyToAppIndex(ref appRow, ref appCol);
			if (!(this.pkb == null || this.pkb[(int)appRow, (int)appCol] == null || NavigationViewModel.Instance.fullKeyProg == null))
			{
				// A locked value other than 0 or 1 leaves IsLocked unchanged.
				if (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 1)
				{
					this.pkb[(int)appRow, (int)appCol].IsLocked = true;
				}
				else
				{
					if (NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].locked == 0)
					{
						this.pkb[(int)appRow, (int)appCol].IsLocked = false;
					}
				}
				byte mode = NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mode;
				// Mode 0 is shown through mod.mode: 0 is Normal, 1 is Change, 2 is Hot. Mode 1 is
				// Prog and mode 2 is Media. Any other value keeps the button's previous Mode.
				switch (mode)
				{
				case 0:
					byte type = NavigationViewModel.Instance.fullKeyProg.key[(int)phyRow, (int)phyCol].mod.mode;
					switch (type)
					{
					case 0:
						this.pkb[(int)appRow, (int)appCol].Mode = RenraDex.UserControl.ProgMode.Normal;
						break;
					case 1:
						this.pkb[(int)appRow, (int)appCol].Mode = RenraDex.UserControl.ProgMode.Change;
						break;
					case 2:
						this.pkb[(int)appRow, (int)appCol].Mode = RenraDex.UserControl.ProgMode.Hot;
						break;
					}
					break;
				case 1:
					this.pkb[(int)appRow, (int)appCol].Mode = RenraDex.UserControl.ProgMode.Prog;
					break;
				case 2:
					this.pkb[(int)appRow, (int)appCol].Mode = RenraDex.UserControl.ProgMode.Media;
					break;
				}
			}
		}

		private static FullKeyProgViewModel instance;

		/// <summary>
		/// Indexed [AppRow, AppCol] over a 6×21 grid. It stays null until LoadedCmd_Execute runs.
		/// </summary>
		public ProgKeyboardButton[,] pkb;

		public ProgKeyboardButton curKey;

		/// <summary>
		/// curPhyRow and curPhyCol hold the physical position of curKey for the LOCK and RESET page
		/// commands.
		/// </summary>
		public byte curPhyRow;

		public byte curPhyCol;

		private FullKeyProgViewModel.KBMode keyMode;

		private Thickness selectorLocation;

		/// <summary>
		/// FnMargin and AltMargin hand this margin and keyFnMargin out in swapped roles.
		/// </summary>
		private Thickness keyCapsMargin = new Thickness(528.0, 237.0, 0.0, 0.0);

		private Thickness keyFnMargin = new Thickness(481.0, 237.0, 0.0, 0.0);

		private Visibility selectorVisible = Visibility.Hidden;

		/// <summary>
		/// Stays -1 until KeyLayerCmd_Execute stores a layer key index.
		/// </summary>
		public int cur_layer_key_index = -1;

		private string[] key_data_layer_str = new string[4];
	}
}

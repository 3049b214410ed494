/*
 * Records which keys trigger a combo key. A keyboard hook fills ring buffers, a worker thread
 * drains them and marshals each event to the UI thread, and there the key's row and column set a
 * bit in cur_cbk.trig_key and add its label to TrigList. PageCmd_Execute drives the flow by
 * command name: OPEN starts a new combo or loads an existing one, NEXT stops capture and shows the
 * mode selector, and MOD, PROG or MEDIA set the mode and switch the page. Key-down state (pkb,
 * new_cbk_index) is shared with ComboKeyProgViewModel, and the connected device and stored combos
 * come from NavigationViewModel.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.M96F
{
	public class CBKTrigViewModel : Helpers.ViewModelBase
	{
		private static CBKTrigViewModel instance;

		/// <summary>
		/// Builds the instance on the first read while the field is null. The setter can replace
		/// it, or null it so the next read builds a fresh one.
		/// </summary>
		public static CBKTrigViewModel Instance
		{
			get
			{
				if (CBKTrigViewModel.instance == null)
				{
					CBKTrigViewModel.instance = new CBKTrigViewModel();
				}
				return CBKTrigViewModel.instance;
			}
			set
			{
				CBKTrigViewModel.instance = value;
			}
		}

		public CBKTrigViewModel()
		{
			this.TrigList = new ObservableCollection<TrigText>();
		}

		/// <summary>
		/// The combo being edited. OPEN creates a new ComboKey for a new combo, or uses the result
		/// of Clone() on the stored entry when editing.
		/// </summary>
		public ComboKey cur_cbk;

		public ObservableCollection<TrigText> TrigList
		{
			get
			{
				return this.trigList;
			}
			set
			{
				this.trigList = value;
				base.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25400));
			}
		}

		public bool IsTipShow
		{
			get
			{
				return this.isTipShow;
			}
			set
			{
				this.isTipShow = value;
				base.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25420));
			}
		}

		public bool ProgFullTipShow
		{
			get
			{
				return this.progFullTipShow;
			}
			set
			{
				this.progFullTipShow = value;
				base.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25442));
			}
		}

		public Visibility SelectorVisible
		{
			get
			{
				return this.selectorVisible;
			}
			set
			{
				this.selectorVisible = value;
				base.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(21262));
			}
		}

		/// <summary>
		/// Acts only when the value changes. Turning recording off clears the hook, sends
		/// HOOK_ED_CMD to the connected device (conn_index -1 means none), clears key-down states
		/// and hides the full tip.
		/// </summary>
		public bool IsRecording
		{
			get
			{
				return this.isRecording;
			}
			set
			{
				if (this.isRecording != value)
				{
					this.isRecording = value;
					if (!this.isRecording)
					{
						if (this.hook != null)
						{
							// The event is reset first so the worker blocks at WaitOne on its next
							// pass. The worker copies this.hook into a local, so nulling the field
							// here does not break a pass already running.
							this.hookEvent.Reset();
							this.hook.HookClear();
							this.hook = null;
						}
						if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
						{
							NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
						}
						if (this.selectorClosed)
						{
							this.selectorClosed = false;
						}
						ComboKeyProgViewModel.Instance.KeyDownClear();
						this.ProgFullTipShow = false;
					}
					base.OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25476));
				}
			}
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			this.IsTipShow = false;
			this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
		}

		/// <summary>
		/// Does the same teardown as switching recording off. It also deselects curKey, empties
		/// TrigList and sets new_cbk_index back to -1 so the next OPEN starts a new combo.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			if (this.hook != null)
			{
				this.hookEvent.Reset();
				this.hook.HookClear();
				this.hook = null;
			}
			if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
			}
			ComboKeyProgViewModel.Instance.KeyDownClear();
			this.ProgFullTipShow = false;
			if (ComboKeyProgViewModel.Instance.curKey != null)
			{
				ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
			}
			if (this.TrigList.Count > 0)
			{
				this.TrigList.Clear();
			}
			ComboKeyProgViewModel.Instance.new_cbk_index = -1;
			this.HideSelector();
		}

		public override void PageCmd_Execute(object parameter)
		{
			// The parse ignores case. A name that is not a CBKTrigPageCmd value throws
			// ArgumentException, and a parameter that is not a string throws InvalidCastException.
			CBKTrigPageCmd cBKTrigPageCmd = (CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true);
			switch (cBKTrigPageCmd)
			{
			case CBKTrigPageCmd.OPEN:
				this.selectorClosed = false;
				if (this.TrigList.Count > 0)
				{
					this.TrigList.Clear();
				}
				ComboKeyProgViewModel.Instance.TrigFlagClear();
				this.trigKeyBackup = null;
				// -1 means a new combo. It gets an empty ComboKey, the device is switched into
				// hook mode, a fresh keyboard hook replaces any old one, and the event is set so
				// the worker starts draining.
				if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
				{
					this.cur_cbk = new ComboKey();
					// The worker thread is created once per instance, and later OPENs reuse it.
					if (this.hookThread == null)
					{
						this.StartHookThread();
					}
					if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
					{
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
					}
					if (this.hook != null)
					{
						this.hook.HookClear();
					}
					this.hook = new Hook(HookMode.KB);
					this.hookEvent.Set();
				}
				else
				{
					// Edit path: trig_key is copied to trigKeyBackup, TrigList is rebuilt from its
					// bits, and the flags are initialised from the combo. The method then
					// re-enters itself with another command name, and no hook is started on this
					// path.
					this.cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
					this.trigKeyBackup = (uint[])this.cur_cbk.trig_key.Clone();
					this.LoadTrigKeys(this.trigKeyBackup);
					ComboKeyProgViewModel.Instance.TrigFlagInit(this.cur_cbk);
					this.PageCmd_Execute(ObfuscatorRuntime.HiddenStrings.Get(25502));
				}
				base.IsEnabled = true;
				break;
			case CBKTrigPageCmd.CLEAR:
				// Six zero words, one per row, the same six rows LoadTrigKeys scans.
				this.cur_cbk.trig_key = new uint[6];
				this.TrigList.Clear();
				break;
			case CBKTrigPageCmd.NEXT:
				if (this.hook != null)
				{
					this.hookEvent.Reset();
					this.hook.HookClear();
					this.hook = null;
				}
				// For a new combo the index becomes key_cnt, the slot after the stored ones. With
				// 3 stored combos it becomes 3, so this branch runs only once per combo.
				if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
				{
					ComboKeyProgViewModel.Instance.TrigFlagInit(this.cur_cbk);
					ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
				}
				this.ShowSelector();
				break;
			case CBKTrigPageCmd.MOD:
				this.cur_cbk.mode = KEY_MODE.MOD;
				base.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(25514), UriKind.Relative);
				this.HideSelector();
				break;
			case CBKTrigPageCmd.PROG:
				this.cur_cbk.mode = KEY_MODE.PROG;
				base.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(25302), UriKind.Relative);
				this.HideSelector();
				break;
			case CBKTrigPageCmd.MEDIA:
				this.cur_cbk.mode = KEY_MODE.MEDIA;
				base.CurPage = new Uri(ObfuscatorRuntime.HiddenStrings.Get(25548), UriKind.Relative);
				this.HideSelector();
				break;
			// Of the remaining values only SAVE does anything here.
			default:
				if (cBKTrigPageCmd == CBKTrigPageCmd.SAVE)
				{
					this.Save();
				}
				break;
			case CBKTrigPageCmd.SELECTOR_RETURN:
			case CBKTrigPageCmd.CLOSE:
				base.IsEnabled = false;
				this.selectorClosed = true;
				break;
			}
		}

		/// <summary>
		/// Runs on the worker thread. Only the low byte of vkCode indexes VK_TO_INDEX, so 0x141
		/// looks up row 0x41. Codes past the table, non-physical keys and 255 markers are dropped
		/// before the UI thread is involved.
		/// </summary>
		private void OnHookKey(uint delay, int msg, int vkCode, bool isMouse)
		{
			if ((vkCode & 255) >= KeyList.VK_TO_INDEX.GetLength(0))
			{
				return;
			}
			byte phyRow = KeyList.VK_TO_INDEX[vkCode & 255, 0];
			byte phyCol = KeyList.VK_TO_INDEX[vkCode & 255, 1];
			if (!KeyList.IsPhyKey(phyRow, phyCol))
			{
				return;
			}
			if (phyRow == 255 || phyCol == 255)
			{
				return;
			}
			// Invoke is synchronous, so the worker waits until the UI thread has applied the
			// event.
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
				{
					// Only the first down of a key runs EnterDetected and shows the tip. Windows
					// repeats WM_KEYDOWN while a key is held, and those repeats find IsKeyDown
					// already set.
					if (!ComboKeyProgViewModel.Instance.pkb[(int)phyRow, (int)phyCol].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[(int)phyRow, (int)phyCol].IsMouseDown)
					{
						KeyList.EnterDetected(vkCode, ref phyRow, ref phyCol);
						this.ProgFullTipShow = true;
					}
					if (isMouse)
					{
						ComboKeyProgViewModel.Instance.pkb[(int)phyRow, (int)phyCol].IsMouseDown = true;
					}
					else
					{
						ComboKeyProgViewModel.Instance.pkb[(int)phyRow, (int)phyCol].IsKeyDown = true;
					}
					KeyList.AppToPhyIndex(ref phyRow, ref phyCol);
					// The bit is tested in physical coordinates, so a key already in trig_key is
					// never added to TrigList twice. The indices are converted back before keyStr
					// is read.
					if ((this.cur_cbk.trig_key[(int)phyRow] & KeyList.ScanValueList[(int)phyCol]) == 0u)
					{
						this.cur_cbk.trig_key[(int)phyRow] |= KeyList.ScanValueList[(int)phyCol];
						KeyList.PhyToAppIndex(ref phyRow, ref phyCol);
						this.TrigList.Add(new TrigText(KeyList.keyStr[(int)phyRow, (int)phyCol]));
					}
				}
				else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
				{
					// EnterDetected runs here too, so the key-up adjusts row and column the same
					// way as the first key-down and clears the same pkb cell.
					KeyList.EnterDetected(vkCode, ref phyRow, ref phyCol);
					if (isMouse)
					{
						ComboKeyProgViewModel.Instance.pkb[(int)phyRow, (int)phyCol].IsMouseDown = false;
					}
					else
					{
						ComboKeyProgViewModel.Instance.pkb[(int)phyRow, (int)phyCol].IsKeyDown = false;
					}
				}
			}));
		}

		/// <summary>
		/// Handles clicks on the on-screen keyboard, whose row and column are already app indices.
		/// State 1 adds the key like a hook press, and any other state only clears IsMouseDown.
		/// </summary>
		private void OnClickKey(uint delay, byte state, byte row, byte col)
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				if (state == 1)
				{
					if (!ComboKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsMouseDown && KeyList.IsPhyKey(row, col))
					{
						KeyList.AppToPhyIndex(ref row, ref col);
						if ((this.cur_cbk.trig_key[(int)row] & KeyList.ScanValueList[(int)col]) == 0u)
						{
							this.cur_cbk.trig_key[(int)row] |= KeyList.ScanValueList[(int)col];
							KeyList.PhyToAppIndex(ref row, ref col);
							this.TrigList.Add(new TrigText(KeyList.keyStr[(int)row, (int)col]));
						}
					}
				}
				else
				{
					ComboKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsMouseDown = false;
				}
			}));
		}

		/// <summary>
		/// The property is written only when it changes, which avoids a redundant change
		/// notification. Hiding uses Hidden, so the selector keeps its layout space.
		/// </summary>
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
		/// Checks 6 rows by 18 columns. A key counts only when every bit of its ScanValueList mask
		/// is set. Labels are appended in row-then-column order rather than press order, and
		/// TrigList is not cleared first.
		/// </summary>
		private void LoadTrigKeys(uint[] a)
		{
			byte b = 0;
			byte b2 = 0;
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 18; j++)
				{
					if ((a[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
					{
						b = (byte)i;
						b2 = (byte)j;
						KeyList.PhyToAppIndex(ref b, ref b2);
						this.TrigList.Add(new TrigText(KeyList.keyStr[(int)b, (int)b2]));
					}
				}
			}
		}

		public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
		{
		}

		private void Save()
		{
		}

		/// <summary>
		/// The event starts unsignaled, so the thread waits until OPEN sets it.
		/// </summary>
		private void StartHookThread()
		{
			this.hookEvent = new ManualResetEvent(false);
			this.hookThread = new Thread(new ThreadStart(this.HookThreadProc));
			this.hookThread.Priority = ThreadPriority.Highest;
			this.hookThread.Start();
		}

		/// <summary>
		/// Each pass takes at most one entry from hookFIFO and one from clickKeyboardFIFO, and each
		/// read index wraps modulo MAX_PROG_STEP: with capacity N, index N-1 advances to 0. The
		/// thread sleeps 1 ms only when all three FIFOs are empty.
		/// </summary>
		private void HookThreadProc()
		{
			for (;;)
			{
				this.hookEvent.WaitOne();
				Hook hook = this.hook;
				if (hook == null)
				{
					continue;
				}
				if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
				{
					if (hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].type != 0)
					{
						for (;;)
						{
						}
					}
					else
					{
						// The entry's wParam is passed as the message and its hwnd field as the
						// virtual-key code.
						this.OnHookKey(hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].hwnd, false);
					}
					hook.hookFIFO.readAddr += 1U;
					hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
				}
				if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
				{
					this.OnClickKey(hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].col);
					hook.clickKeyboardFIFO.readAddr += 1U;
					hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
				}
				if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
				{
					Thread.Sleep(1);
				}
			}
		}

		/// <summary>
		/// Null whenever capture is off. The worker re-reads it on every pass.
		/// </summary>
		public Hook hook;

		private Visibility selectorVisible = Visibility.Hidden;

		private ObservableCollection<TrigText> trigList;

		private bool isTipShow;

		private bool progFullTipShow;

		private bool selectorClosed;

		private bool isRecording;

		/// <summary>
		/// A copy of trig_key taken when an existing combo is opened. It is null for a new combo.
		/// </summary>
		private uint[] trigKeyBackup;

		private Thread hookThread;

		/// <summary>
		/// Created in StartHookThread. Set lets the worker drain, and Reset parks it at WaitOne.
		/// </summary>
		private ManualResetEvent hookEvent;
	}
}

/*
 * Lets the user pick one keyboard key or mouse action as the output of the combo-key slot at
 * ComboKeyProgViewModel.new_cbk_index, and writes it to the connected device. Opening the page
 * copies the slot's stored output into a working ModKey and starts a Hook, and a worker thread
 * drains the hook's two FIFOs into DetectKeyDown and HookDetect. The mouse buttons in the view go
 * through ModMouseCmd instead. SAVE runs SaveMod, which stores the working copy into
 * NavigationViewModel.Instance.cbkProg and queues three packets in the device's 512-entry send
 * ring. The working ModKey, DesContent and the hook field are shared between the UI thread and the
 * worker thread.
 */
using RenraDex.Helpers;
using System;
using System.Threading;

namespace RenraDex.Keyboard.Mix64
{
	public class CBKModViewModel : ViewModelBase
	{
		/// <summary>
		/// Created on the first get; the setter lets another instance replace the shared one.
		/// </summary>
		public static CBKModViewModel Instance
		{
			get
			{
				if (CBKModViewModel._instance == null)
				{
					CBKModViewModel._instance = new CBKModViewModel();
				}
				return CBKModViewModel._instance;
			}
			set
			{
				CBKModViewModel._instance = value;
			}
		}

		public CBKModViewModel()
		{
			this.ModMouseCmd = new RelayCommand(new Action<object>(this.ModMouseCmd_Execute));
		}
		
		/// <summary>
		/// While true, DetectKeyDown and HookDetect return at once, but the worker still advances
		/// both FIFOs, so events arriving meanwhile are dropped rather than kept for later.
		/// </summary>
		public bool IsHookStop
		{
			get
			{
				return this._isHookStop;
			}
			set
			{
				this._isHookStop = value;
			}
		}

		public string DesContent
		{
			get
			{
				return this._desContent;
			}
			set
			{
				this._desContent = value;
				base.OnPropertyChanged("DesContent");
			}
		}

		/// <summary>
		/// Turning this on forces Interval to 24, so any stored interval has to be assigned after
		/// IsHot, as the OPEN case does; turning it off leaves Interval untouched.
		/// </summary>
		public bool IsHot
		{
			get
			{
				return this._isHot;
			}
			set
			{
				this._isHot = value;
				if (this._isHot)
				{
					this.Interval = 24;
				}
				base.OnPropertyChanged("IsHot");
			}
		}

		public ushort Interval
		{
			get
			{
				return this._interval;
			}
			set
			{
				this._interval = value;
				base.OnPropertyChanged("Interval");
			}
		}

		/// <summary>
		/// Issues the OPEN page command so loading the view starts hooking and shows the slot's
		/// current output.
		/// </summary>
		public override void LoadedCmd_Execute(object parameter)
		{
			this.PageCmd.Execute(ModModePageCmd.OPEN.ToString());
		}

		/// <summary>
		/// Tears down what OPEN set up: drops the hook, sends HOOK_ED_CMD to the connected device
		/// if there is one, deselects the current key, clears hot mode and releases the on-screen
		/// keys.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			if (this.hook != null)
			{
				this.hook.HookClear();
				this.hook = null;
			}
			if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
			}
			if (ComboKeyProgViewModel.Instance.curKey != null)
			{
				ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
			}
			if (this.IsHot)
			{
				this.IsHot = false;
			}
			ComboKeyProgViewModel.Instance.KeyDownClear();
		}

		/// <summary>
		/// Enum.Parse ignores case here, and a string matching no ModModePageCmd name throws
		/// ArgumentException.
		/// </summary>
		public override void PageCmd_Execute(object parameter)
		{
			ModModePageCmd modModePageCmd = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);
			switch (modModePageCmd)
			{
			case ModModePageCmd.OPEN:
				// Edits go to _modKey; the slot in cbkProg is only written back by CombinedKeys
				// during SAVE.
				this._modKey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
				// Type 0 means a keyboard key; otherwise the first nonzero field among button,
				// wheel, X and Y picks the text, and if all four are zero DesContent keeps its
				// previous value.
				if (this._modKey.type == 0)
				{
					this.DesContent = KeyList.keyStr[(int)this._modKey.keyRow, (int)this._modKey.keyCol].ToString();
				}
				else if (this._modKey.mouseButton != 0)
				{
					this.DesContent = KeyList.mouseStr[(int)this._modKey.mouseButton];
				}
				else if (this._modKey.mouseWheel != 0)
				{
					// The wheel is stored unsigned, so the sbyte cast decides direction: 1 reads
					// as up, and 255 (written by MOUSE_WHELL_DOWM) reads as -1, down.
					if ((sbyte)this._modKey.mouseWheel > 0)
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_UP_INDEX];
					}
					else
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_DOWN_INDEX];
					}
				}
				else if (this._modKey.mouseX != 0)
				{
					// Same signed reading for movement: 8 is positive and gives right, 65528 cast
					// to short is -8 and gives left.
					if ((short)this._modKey.mouseX > 0)
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_RIGHT_INDEX];
					}
					else
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_LEFT_INDEX];
					}
				}
				else if (this._modKey.mouseY != 0)
				{
					if ((short)this._modKey.mouseY > 0)
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_DOWN_INDEX];
					}
					else
					{
						this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_UP_INDEX];
					}
				}
				// Mode 2 is the repeating output that CombinedKeys writes when IsHot is on; IsHot
				// is set before Interval so its forced 24 does not overwrite the stored interval.
				if (this._modKey.mode == 2)
				{
					this.IsHot = true;
					this.Interval = this._modKey.interval;
				}
				else
				{
					this.IsHot = false;
				}
				if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
				}
				// The worker thread is started only once per instance, and later OPENs reuse it.
				if (this._hookDataProcessThread == null)
				{
					this.LaunchClientThread();
				}
				// The hook is assigned before the event is set, so the worker finds it on its
				// first pass; hookLaunchMre exists by now because LaunchClientThread creates it.
				this.hook = new Hook(HookMode.KB);
				this.hookLaunchMre.Set();
				base.IsEnabled = true;
				break;
			// Unhooks before saving so no key event can change _modKey while SaveMod copies it;
			// unlike CLOSE, this case leaves IsEnabled as it is.
			case ModModePageCmd.SAVE:
				if (this.hook != null)
				{
					this.hook.HookClear();
					this.hook = null;
				}
				this.SaveMod();
				if (ComboKeyProgViewModel.Instance.curKey != null)
				{
					ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
				}
				break;
			case ModModePageCmd.CLOSE:
				base.IsEnabled = false;
				if (this.hook != null)
				{
					this.hook.HookClear();
					this.hook = null;
				}
				if (ComboKeyProgViewModel.Instance.curKey != null)
				{
					ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
				}
				break;
			}
		}

		public RelayCommand ModMouseCmd
		{
			get
			{
				return this._modMouseCmd;
			}
			set
			{
				this._modMouseCmd = value;
			}
		}

		/// <summary>
		/// Clears type and all four mouse fields first, so only the chosen action stays set; an
		/// unknown parameter leaves type 1 with everything zeroed and DesContent unchanged, and a
		/// null parameter throws at ToString.
		/// </summary>
		public void ModMouseCmd_Execute(object parameter)
		{
			this._modKey.type = 1;
			this._modKey.mouseButton = 0;
			this._modKey.mouseWheel = 0;
			this._modKey.mouseY = 0;
			this._modKey.mouseX = 0;
			switch (parameter.ToString())
			{
			case "MOUSE_LEFT":
				this._modKey.mouseButton = 1;
				this.DesContent = KeyList.mouseStr[(int)this._modKey.mouseButton];
				return;
			case "MOUSE_RIGHT":
				this._modKey.mouseButton = 2;
				this.DesContent = KeyList.mouseStr[(int)this._modKey.mouseButton];
				return;
			case "MOUSE_MID":
				this._modKey.mouseButton = 4;
				this.DesContent = KeyList.mouseStr[(int)this._modKey.mouseButton];
				return;
			case "MOUSE_WHELL_UP":
				this._modKey.mouseWheel = 1;
				this.DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_UP_INDEX];
				return;
			case "MOUSE_WHELL_DOWM":
				// 255 is -1 when read as sbyte, the downward wheel step.
				this._modKey.mouseWheel = 255;
				this.DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_DOWN_INDEX];
				return;
			case "MOUSE_MOVE_UP":
				// 65528 is -8 as a short: an upward move of 8, against 8 for down.
				this._modKey.mouseY = 65528;
				this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_UP_INDEX];
				return;
			case "MOUSE_MOVE_DOWN":
				this._modKey.mouseY = 8;
				this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_DOWN_INDEX];
				return;
			case "MOUSE_MOVE_LEFT":
				this._modKey.mouseX = 65528;
				this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_LEFT_INDEX];
				return;
			case "MOUSE_MOVE_RIGHT":
				this._modKey.mouseX = 8;
				this.DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_RIGHT_INDEX];
				return;
			}
		}

		/// <summary>
		/// Runs on the worker thread for entries from hookFIFO, where key is a virtual-key code.
		/// </summary>
		private void DetectKeyDown(int wParam, int key)
		{
			if (this._isHookStop)
			{
				return;
			}
			if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
			{
				// Only the low byte indexes VK_TO_INDEX, and 255 in either column marks a key with
				// no place on the layout, which is then ignored.
				byte row = KeyList.VK_TO_INDEX[key & 255, 0];
				byte col = KeyList.VK_TO_INDEX[key & 255, 1];
				if (row != 255 && col != 255)
				{
					// Switching to type 0 leaves any old mouse fields set, but SendModData sends
					// only keyRow and keyCol for type 0.
					this._modKey.type = 0;
					// EnterDetected gets the full key and may change row and col by ref before
					// they are stored and shown.
					KeyList.EnterDetected(key, ref row, ref col);
					this._modKey.keyRow = row;
					this._modKey.keyCol = col;
					this.DesContent = KeyList.keyStr[(int)row, (int)col].ToString();
					// pkb belongs to the UI, so the highlight is set through the dispatcher;
					// Invoke blocks this worker until the UI thread has run it.
					System.Windows.Application.Current.Dispatcher.Invoke(() =>
					{
						ComboKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown = true;
					});
				}
			}
			else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
			{
				byte row2 = KeyList.VK_TO_INDEX[key & 255, 0];
				byte col2 = KeyList.VK_TO_INDEX[key & 255, 1];
				if (row2 != 255 && col2 != 255)
				{
					KeyList.EnterDetected(key, ref row2, ref col2);
					System.Windows.Application.Current.Dispatcher.Invoke(() =>
					{
						ComboKeyProgViewModel.Instance.pkb[(int)row2, (int)col2].IsKeyDown = false;
					});
				}
			}
		}

		/// <summary>
		/// Same as DetectKeyDown, but for clickKeyboardFIFO entries that already carry a row and
		/// column; ev 1 selects and highlights the key, and any other value only clears the
		/// highlight.
		/// </summary>
		private void HookDetect(byte ev, byte row, byte col)
		{
			if (this._isHookStop)
			{
				return;
			}
			if (ev == 1)
			{
				this._modKey.type = 0;
				this._modKey.keyRow = row;
				this._modKey.keyCol = col;
				this.DesContent = KeyList.keyStr[(int)row, (int)col].ToString();
				System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
				{
					ComboKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown = true;
				});
			}
			else
			{
				System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
				{
					ComboKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown = false;
				});
			}
		}

		/// <summary>
		/// The event starts unsignalled, so the new thread blocks in WaitOne until the OPEN case
		/// sets it.
		/// </summary>
		private void LaunchClientThread()
		{
			this.hookLaunchMre = new ManualResetEvent(false);
			this._hookDataProcessThread = new Thread(new ThreadStart(this.HookDataProcess_Thread));
			this._hookDataProcessThread.Priority = ThreadPriority.BelowNormal;
			this._hookDataProcessThread.Start();
		}

		/// <summary>
		/// Packet contents come from cbkProg.key[index], not from _mod_key, so CombinedKeys must
		/// store the slot first, as SaveMod does. The same step value goes into all three packets
		/// at offsets 3 and 4, low byte first.
		/// </summary>
		public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
		{
			ushort step = ComboKeyProgViewModel.Instance.UpdateCntStep();
			// Two packets carry the slot's trigger keys, with offset 2 holding 1 or 2 to number
			// them.
			for (int i = 0; i < 2; i++)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)step;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
				// Up to three 32-bit trigger keys per packet, little-endian at offsets 8, 12 and
				// 16; for example, packet 1 holds j = 0, 1, 2 and packet 2 holds j = 3, 4 at
				// offsets 8 and 12, with j = 5 skipped by the j < 5 check.
				for (int j = i * 3; j < i * 3 + 3; j++)
				{
					if (j < 5)
					{
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[j];
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[j] >> 8);
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[j] >> 16);
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[j] >> 24);
					}
				}
				// Each packet takes one slot of the 512-entry ring, and writeAddr wraps from 511
				// to 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
			// The third packet carries the command at offset 2, key_cnt at 5, the slot index at 6,
			// and then activation, key mode and the ModKey fields.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)step;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step >> 8);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[(int)index].is_actived;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[(int)index].mode;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.type;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mode;
			// Offsets 10 to 15 depend on the output type: row and column for a key, or button, X
			// and Y low byte first, and wheel for a mouse action.
			if (NavigationViewModel.Instance.cbkProg.key[(int)index].mod.type == 0)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.keyRow;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.keyCol;
			}
			else if (NavigationViewModel.Instance.cbkProg.key[(int)index].mod.type == 1)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseButton;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseX;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseX >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseY;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseY >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseWheel;
			}
			// The interval is sent whatever the mode; when mode is 1 it is whatever value the slot
			// already held.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)NavigationViewModel.Instance.cbkProg.key[(int)index].mod.interval;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].mod.interval >> 8);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		}

		/// <summary>
		/// Fills the slot at new_cbk_index: trigger keys copied from CBKTrigViewModel's current
		/// combo, marked active, given KEY_MODE.MOD, and given the working ModKey as its output.
		/// </summary>
		private void CombinedKeys()
		{
			NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
			NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
			NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
			// Hot mode becomes ModKey mode 2 with the current Interval, and anything else becomes
			// mode 1 with the interval left untouched.
			if (this.IsHot)
			{
				this._modKey.mode = 2;
				this._modKey.interval = this.Interval;
			}
			else
			{
				this._modKey.mode = 1;
			}
			NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = this._modKey.Clone();
		}

		/// <summary>
		/// With no connected device (conn_index -1) nothing is stored or sent. Otherwise the slot's
		/// existing mod and media settings are reset first, then it is filled, sent with CBK_SET
		/// and the list refreshed.
		/// </summary>
		private void SaveMod()
		{
			if (NavigationViewModel.Instance.conn_index == -1)
			{
				return;
			}
			MainWindowViewModel instance = MainWindowViewModel.Instance;
			instance.EnabledLevel = instance.EnabledLevel - 1;
			ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
			ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
			this.CombinedKeys();
			this.SendModData(this._modKey, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
			ComboKeyProgViewModel.Instance.UpdateCBKList();
		}

		/// <summary>
		/// Polls forever. Each pass takes at most one entry from each FIFO and then sleeps 1 ms, so
		/// a burst of events is drained one per pass.
		/// </summary>
		private void HookDataProcess_Thread()
		{
			for (; ; )
			{
				// hookLaunchMre is never reset here, so after the first OPEN this wait no longer
				// blocks and the loop idles on a null hook between pages.
				this.hookLaunchMre.WaitOne();
				// Copied into a local because the UI thread may set this.hook to null at any time;
				// the local keeps this pass on one Hook object.
				Hook hook = this.hook;
				if (hook != null)
				{
					if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
					{
						if (hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].type == 0)
						{
							// The entry's hwnd field is passed as the key code.
							this.DetectKeyDown(hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].hwnd);
						}
						else
						{
							for (; ; )
							{
							}
						}
						// The read index wraps at MAX_PROG_STEP.
						hook.hookFIFO.readAddr += 1u;
						hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
					}
					if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
					{
						if (hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].type == 0)
						{
							this.HookDetect(hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].col);
						}
						else
						{
							for (; ; )
							{
							}
						}
						hook.clickKeyboardFIFO.readAddr += 1u;
						hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
					}
				}
				Thread.Sleep(1);
			}
		}

		/// <summary>
		/// Backing field for Instance, created on the first get.
		/// </summary>
		private static CBKModViewModel _instance;

		private bool _isHookStop;

		private string _desContent;

		private bool _isHot;

		private ushort _interval;

		/// <summary>
		/// Set by the OPEN case and cleared by SAVE, CLOSE and unload; the worker thread reads it
		/// on every pass.
		/// </summary>
		public Hook hook;

		private RelayCommand _modMouseCmd;

		/// <summary>
		/// Working copy edited by the page, the hook handlers and ModMouseCmd; it only reaches
		/// cbkProg through CombinedKeys.
		/// </summary>
		private ModKey _modKey;

		/// <summary>
		/// Null until the first OPEN; it guards against starting a second worker.
		/// </summary>
		private Thread _hookDataProcessThread;

		/// <summary>
		/// Created together with the worker thread; setting it lets the worker start polling.
		/// </summary>
		private ManualResetEvent hookLaunchMre;
	}
}

/*
 * Lets the user pick the physical key for the selected layer-key slot, either by pressing it on
 * the keyboard or by clicking it on the on-screen keyboard, and then sends all four slots to the
 * connected device. OPEN loads the slot from NavigationViewModel.Instance.layer_key, calls
 * HOOK_OP_CMD on the device, creates a keyboard Hook and, on first open only, starts a polling
 * thread. That thread drains the hook's two FIFOs into KeyboardHookHandle and
 * ClickMouseHookHandle, which rewrite layer_key and set key highlights through the UI dispatcher.
 * SAVE drops the hook and queues one record in the device send ring; unloading drops the hook and
 * calls HOOK_ED_CMD.
 */
using System;
using System.Threading;
using System.Windows;
using Helpers;

namespace RenraDex.Keyboard.U87
{
	public class KeyLayerViewModel : ViewModelBase
	{
		public KeyLayerViewModel()
		{
		}

		/// <summary>
		/// Lazily creates the shared instance on first get; the setter can replace it.
		/// </summary>
		public static KeyLayerViewModel Instance
		{
			get
			{
				if (KeyLayerViewModel.Instance2 == null)
				{
					KeyLayerViewModel.Instance2 = new KeyLayerViewModel();
				}
				return KeyLayerViewModel.Instance2;
			}
			set
			{
				KeyLayerViewModel.Instance2 = value;
			}
		}

		/// <summary>
		/// A nonzero is_actived reads as true, and the setter stores 1 or 0.
		/// </summary>
		public bool IsActiced
		{
			get
			{
				return Convert.ToBoolean(this.layer_key.is_actived);
			}
			set
			{
				this.layer_key.is_actived = Convert.ToByte(value);
				base.OnPropertyChanged("IsActiced");
			}
		}

		public bool IsKeyUpTrig
		{
			get
			{
				return Convert.ToBoolean(this.layer_key.is_up_trig);
			}
			set
			{
				this.layer_key.is_up_trig = Convert.ToByte(value);
				base.OnPropertyChanged("IsKeyUpTrig");
			}
		}

		/// <summary>
		/// Plain flag with no change notification; while true, both hook handlers ignore every
		/// event.
		/// </summary>
		public bool IsHookStop
		{
			get
			{
				return this.IsHookStop2;
			}
			set
			{
				this.IsHookStop2 = value;
			}
		}

		public string DesContent
		{
			get
			{
				return this.DesContent2;
			}
			set
			{
				this.DesContent2 = value;
				base.OnPropertyChanged("DesContent");
			}
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			base.PageCmd.Execute("OPEN");
		}

		public override void UnloadedCmd_Execute(object parameter)
		{
			// The hook is cleared before the device call, so no more events are queued after the
			// page leaves.
			if (null != this.hook)
			{
				this.hook.HookClear();
				this.hook = null;
			}
			// HOOK_ED_CMD is only sent when a connection is selected and it has a device.
			if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
			}
			FullKeyProgViewModel.Instance.KeyDownClear();
		}

		public override void PageCmd_Execute(object parameter)
		{
			// The parameter must be a string naming a KeyLayerPageCmd member, matched ignoring
			// case; any other name makes Enum.Parse throw.
			KeyLayerPageCmd keyLayerPageCmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
			switch (keyLayerPageCmd)
			{
			case KeyLayerPageCmd.OPEN:
				this.layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
				base.OnPropertyChanged("IsActiced");
				base.OnPropertyChanged("IsKeyUpTrig");
				// DesContent is set through its property so the label for the loaded row and
				// column is raised to the view.
				this.DesContent = KeyList.keyStr[(int)this.layer_key.row, (int)this.layer_key.col].ToString();
				if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
				}
				// The thread is created only once; keyHookReset is created inside KeyThreadCreate,
				// so this must run before the Set call below.
				if (this.keyHookThread == null)
				{
					this.KeyThreadCreate();
				}
				this.hook = new Hook(HookMode.KB);
				// The event is never reset in this class, so after the first OPEN the thread keeps
				// polling every millisecond.
				this.keyHookReset.Set();
				base.IsEnabled = true;
				break;
			case KeyLayerPageCmd.SAVE:
				// Dropping the hook first stops further key picks from changing layer_key while it
				// is saved; the thread keeps running but skips a null hook.
				if (null != this.hook)
				{
					this.hook.HookClear();
					this.hook = null;
				}
				this.ConfigLayerKey();
				break;
			case KeyLayerPageCmd.CLOSE:
				base.IsEnabled = false;
				if (null != this.hook)
				{
					this.hook.HookClear();
					this.hook = null;
				}
				break;
			}
		}

		private void KeyboardHookHandle(int wParam, int hwnd)
		{
			// Events are ignored while the slot is inactive, so picking a key requires the slot to
			// be switched on first.
			if (this.IsActiced && !this.IsHookStop)
			{
				if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
				{
					// The low 8 bits of hwnd select a row of VK_TO_INDEX, whose column 0 is the
					// key row and column 1 the key column; 269 & 255 = 13 picks row 13.
					// EnterDetected may then change both through ref.
					byte v = KeyList.VK_TO_INDEX[hwnd & 255, 0];
					byte p = KeyList.VK_TO_INDEX[hwnd & 255, 1];
					KeyList.EnterDetected(hwnd, ref v, ref p);
					if (KeyList.IsPhyKey(v, p))
					{
						this.layer_key.row = v;
						this.layer_key.col = p;
						this.DesContent = KeyList.keyStr[(int)v, (int)p].ToString();
						// This handler runs on the polling thread, so the highlight of the
						// on-screen key is set on the UI thread; Invoke waits until that runs.
						Application.Current.Dispatcher.Invoke(delegate()
						{
							FullKeyProgViewModel.Instance.pkb[(int)v, (int)p].IsKeyDown = true;
						});
					}
				}
				else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
				{
					byte v = KeyList.VK_TO_INDEX[hwnd & 255, 0];
					byte p = KeyList.VK_TO_INDEX[hwnd & 255, 1];
					KeyList.EnterDetected(hwnd, ref v, ref p);
					// A release only clears the highlight and leaves the chosen key as it is.
					if (KeyList.IsPhyKey(v, p))
					{
						Application.Current.Dispatcher.Invoke(delegate()
						{
							FullKeyProgViewModel.Instance.pkb[(int)v, (int)p].IsKeyDown = false;
						});
					}
				}
			}
		}

		private void ClickMouseHookHandle(byte state, byte row, byte col)
		{
			byte rrr = row;
			byte ccc = col;
			if (this.IsActiced && !this.IsHookStop)
			{
				// State 1 is a press, which picks the key; any other state is a release, which
				// only clears the highlight.
				if (state == 1)
				{
					if (KeyList.IsPhyKey(rrr, ccc))
					{
						this.layer_key.row = rrr;
						this.layer_key.col = ccc;
						this.DesContent = KeyList.keyStr[(int)rrr, (int)ccc].ToString();
						Application.Current.Dispatcher.Invoke(delegate()
						{
							FullKeyProgViewModel.Instance.pkb[(int)rrr, (int)ccc].IsKeyDown = true;
						});
					}
				}
				else if (KeyList.IsPhyKey(rrr, ccc))
				{
					Application.Current.Dispatcher.Invoke(delegate()
					{
						FullKeyProgViewModel.Instance.pkb[(int)rrr, (int)ccc].IsKeyDown = false;
					});
				}
			}
		}

		private void KeyThreadCreate()
		{
			// The event starts unsignalled, so the new thread blocks in WaitOne until OPEN signals
			// it.
			this.keyHookReset = new ManualResetEvent(false);
			this.keyHookThread = new Thread(new ThreadStart(this.KeyHookRun));
			this.keyHookThread.Priority = ThreadPriority.BelowNormal;
			this.keyHookThread.Start();
		}

		private void ConfigLayerKey()
		{
			// Without a selected connection nothing is stored or sent.
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				MainWindowViewModel instance = MainWindowViewModel.Instance;
				int enabledLevel = instance.EnabledLevel;
				// EnabledLevel is lowered before the write; on the path with no device it is
				// raised again only if it went below zero.
				instance.EnabledLevel = enabledLevel - 1;
				// When the slot being saved is active, any other active slot bound to the same row
				// and column is switched off and set to row 0, column 0, so no other active slot
				// keeps that key.
				if (this.layer_key.is_actived == 1)
				{
					for (int i = 0; i < 4; i++)
					{
						if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
						{
							if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
							{
								if (NavigationViewModel.Instance.layer_key[i].row == this.layer_key.row)
								{
									if (NavigationViewModel.Instance.layer_key[i].col == this.layer_key.col)
									{
										NavigationViewModel.Instance.layer_key[i].is_actived = 0;
										NavigationViewModel.Instance.layer_key[i].row = 0;
										NavigationViewModel.Instance.layer_key[i].col = 0;
									}
								}
							}
						}
					}
				}
				// The working copy is written back to the shared array before the record is built,
				// so the loop below sends the new values.
				NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = this.layer_key;
				FullKeyProgViewModel.Instance.OnPropertyChanged("LayerKeyContent");
				if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev == null)
				{
					if (MainWindowViewModel.Instance.EnabledLevel < 0)
					{
						MainWindowViewModel.Instance.EnabledLevel++;
					}
					return;
				}
				// Fills one 18-byte record at writeAddr: two fixed header bytes, then four bytes
				// per slot j at offsets 2 + 4j to 5 + 4j, in the order is_actived, row, col,
				// is_up_trig; slot 3 fills bytes 14 to 17.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;
				for (int j = 0; j < 4; j++)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + j * 4] = NavigationViewModel.Instance.layer_key[j].is_actived;
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + j * 4] = NavigationViewModel.Instance.layer_key[j].row;
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + j * 4] = NavigationViewModel.Instance.layer_key[j].col;
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + j * 4] = NavigationViewModel.Instance.layer_key[j].is_up_trig;
				}
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
				// The send buffer is a 512-entry ring: from 511, writeAddr goes to 512 and wraps
				// to 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}

		private void KeyHookRun()
		{
			for (;;)
			{
				this.keyHookReset.WaitOne();
				// A local copy is used because SAVE, CLOSE or unload may set this.hook to null
				// from the UI thread during this pass.
				Hook hook = this.hook;
				if (hook != null)
				{
					// A queue is empty when its read and write positions match; at most one entry
					// per queue is handled in each pass.
					if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
					{
						if (hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].type == 0)
						{
							this.KeyboardHookHandle(hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].hwnd);
						}
						else
						{
							for (;;)
							{
							}
						}
						// The read position wraps at MAX_PROG_STEP, matching the queue's ring
						// size.
						hook.hookFIFO.readAddr += 1;
						hook.hookFIFO.readAddr %= (byte)hook.MAX_PROG_STEP;
					}
					if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
					{
						if (hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].type == 0)
						{
							this.ClickMouseHookHandle(hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].col);
						}
						else
						{
							for (;;)
							{
							}
						}
						hook.clickKeyboardFIFO.readAddr += 1;
						hook.clickKeyboardFIFO.readAddr %= (byte)hook.MAX_PROG_STEP;
					}
				}
				// The 1 ms sleep keeps the loop from spinning at full speed once the event stays
				// signalled.
				Thread.Sleep(1);
			}
		}

		private static KeyLayerViewModel Instance2;

		private bool IsHookStop2;

		public Hook hook;

		private string DesContent2;

		/// <summary>
		/// Working copy of the slot at cur_layer_key_index, filled by OPEN and changed by the hook
		/// handlers.
		/// </summary>
		private layer_key_t layer_key;

		private Thread keyHookThread;

		/// <summary>
		/// Gates the polling thread: it blocks until the first OPEN signals it.
		/// </summary>
		private ManualResetEvent keyHookReset;
	}
}

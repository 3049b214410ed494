/*
 * Lets the user choose which physical key acts as one of four layer keys and sends the layer-key
 * table to the connected device. OPEN loads the chosen entry from NavigationViewModel.layer_key
 * into _key, tells the device to start hooking and creates a keyboard Hook. It also starts a
 * background thread on the first OPEN only; that thread polls the hook's two queues. Each
 * key-down, from the system hook or from a click on the on-screen keyboard, overwrites _key's row
 * and col and lights that key in FullKeyProgViewModel's grid. SAVE removes the hook and writes
 * _key back into the table before queuing it for the device, while CLOSE and unload remove the
 * hook without saving.
 */
namespace RenraDex.Keyboard.SK108
{
	using System;
	using System.Windows;


	using Helpers;

	#region << 类型:  KeyLayerViewModel >>
	public class KeyLayerViewModel : ViewModelBase
	{
		/// <summary>
		/// Created on the first read of Instance; the setter can replace it.
		/// </summary>
		private static KeyLayerViewModel instance;
		/// <summary>
		/// While true, both key handlers ignore input even though the hook keeps running.
		/// </summary>
		private bool _isHookStop = false;
		private string _desContent;

		/// <summary>
		/// Replaced on each OPEN and set to null on SAVE, CLOSE and unload; the polling thread
		/// reads it on every pass.
		/// </summary>
		public Hook hook = null;
		/// <summary>
		/// Entry being edited; SAVE stores it into layer_key at cur_layer_key_index.
		/// </summary>
		private layer_key_t _key;
		private System.Threading.Thread thread = null;
		/// <summary>
		/// Stays null until KeysHookThread runs, so OPEN must start the thread before calling Set
		/// on it.
		/// </summary>
		private System.Threading.ManualResetEvent thread_ev;

		#region << KeyLayerViewModel 实例 >>
		public static KeyLayerViewModel Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new KeyLayerViewModel();
				}

				return instance;
			}

			set
			{
				instance = value;
			}
		}
		#endregion

		#region << KeyLayerViewModel 构造函数 >>
		public KeyLayerViewModel()
		{
		}
		#endregion
		#region << IsHookStop	 >>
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
		#endregion

		#region << DesContent	 >>
		public string DesContent
		{
			get
			{
				return this._desContent;
			}

			set
			{
				this._desContent = value;
				this.RaisePropertyChanged("DesContent");
			}
		}
		#endregion

		#region << IsActiced <<
		/// <summary>
		/// Any nonzero is_actived reads as true; setting it stores 1 or 0.
		/// </summary>
		public bool IsActiced
		{
			get
			{
				return Convert.ToBoolean(this._key.is_actived);
			}

			set
			{
				this._key.is_actived = Convert.ToByte(value);
				this.RaisePropertyChanged("IsActiced");
			}
		}
		#endregion
		#region << LoadedCmd_Execute <<
        /// <summary>
        /// 页面加载完成
        /// </summary>
		public override void LoadedCmd_Execute(object parameter)
		{
			this.PageCmd.Execute(KeyLayerPageCmd.OPEN.ToString());
		}
		#endregion
		#region << UnloadedCmd_Execute <<
        /// <summary>
        /// 页面卸载
        /// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			// Ends hooking on the device only when a connection is selected and has a HID device,
			// then clears every key-down highlight.
			if (this.hook != null)
			{
				this.hook.HookClear();
				this.hook = null;
			}

			if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
			}

			FullKeyProgViewModel.Instance.KeyDownClear();
		}
		#endregion
		#region << PageCmd_Execute <<
        /// <summary>
        /// 页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
		{
			// The parameter must be a string naming a KeyLayerPageCmd, matched without case; any
			// other value makes Enum.Parse throw.
			KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);

			switch (cmd)
			{
				case KeyLayerPageCmd.OPEN:
					// cur_layer_key_index picks which of the four layer-key entries is edited.
					this._key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
					this.RaisePropertyChanged("IsActiced");
					this.DesContent = KeyList.keyStr[this._key.row, this._key.col].ToString();

					if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
					{
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
					}

					// The thread starts once and is reused by later OPENs.
					if (this.thread == null)
					{
						this.KeysHookThread();
					}

					// A new hook each OPEN; the polling thread finds it through the field.
					this.hook = new Hook(HookMode.KB);
					this.thread_ev.Set();
					this.IsEnabled = true;
					break;

				case KeyLayerPageCmd.SAVE:
					if (this.hook != null)
					{
						this.hook.HookClear();
						this.hook = null;
					}

					// The hook is removed first so that no further key event can change _key once
					// saving has begun.
					this.KeyLayerKey();

					break;

				case KeyLayerPageCmd.CLOSE:
					this.IsEnabled = false;
					if (this.hook != null)
					{
						this.hook.HookClear();
						this.hook = null;
					}

					break;
			}
		}
		#endregion
		#region << KeyboardDetected >>
		/// <summary>
		/// type is a Windows keyboard message id; the low byte of vk indexes VK_TO_INDEX for row
		/// and col, e.g. vk 0x141 reads entry 0x41. EnterDetected may then rewrite row and col by
		/// reference.
		/// </summary>
		private void KeyboardDetected(int type, int vk)
		{
			byte row, col;
			if (this.IsActiced && !this.IsHookStop)
			{
				// WM_KEYDOWN / WM_SYSKEYDOWN
				if (type == 0x100 || type == 0x104)
				{
					row = KeyList.VK_TO_INDEX[vk & 0xff, 0];
					col = KeyList.VK_TO_INDEX[vk & 0xff, 1];

					KeyList.EnterDetected(vk, ref row, ref col);

					if (KeyList.IsPhyKey(row, col))
					{
						// Only key-down changes the assignment; key-up only clears the highlight.
						this._key.row = row;
						this._key.col = col;

						this.DesContent = KeyList.keyStr[row, col].ToString();
						// Runs on the polling thread, so the grid update is marshalled to the UI
						// dispatcher.
						Application.Current.Dispatcher.Invoke(delegate
						{
							FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
						});
					}
				}
				// WM_KEYUP / WM_SYSKEYUP
				else if (type == 0x101 || type == 0x105)
				{
					row = KeyList.VK_TO_INDEX[vk & 0xff, 0];
					col = KeyList.VK_TO_INDEX[vk & 0xff, 1];

					KeyList.EnterDetected(vk, ref row, ref col);

					if (KeyList.IsPhyKey(row, col))
					{
						Application.Current.Dispatcher.Invoke(delegate
						{
							FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
						});
					}
				}
			}
		}
		#endregion
		#region << KeyboardClickDetected >>
		/// <summary>
		/// Handles on-screen keyboard clicks where row and col come already resolved; state 1 is a
		/// press and every other value is a release.
		/// </summary>
		private void KeyboardClickDetected(byte state, byte row, byte col)
		{
			if (this.IsActiced && !this.IsHookStop)
			{
				if (state == 1)
				{
					if (KeyList.IsPhyKey(row, col))
					{
						this._key.row = row;
						this._key.col = col;

						this.DesContent = KeyList.keyStr[row, col].ToString();

						Application.Current.Dispatcher.Invoke(delegate
						{
							FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
						});
					}
				}
				else
				{
					if (KeyList.IsPhyKey(row, col))
					{
						Application.Current.Dispatcher.Invoke(delegate
						{
							FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
						});
					}
				}
			}
		}
		#endregion
		#region << KeysHookThread >>
		private void KeysHookThread()
		{
			// The event starts unsignaled, so the thread blocks until OPEN sets it; being a
			// manual-reset event it then stays signaled and the loop keeps polling.
			this.thread_ev = new System.Threading.ManualResetEvent(false);

			this.thread = new System.Threading.Thread(this.ThreadFunc);
			this.thread.Priority = System.Threading.ThreadPriority.BelowNormal;
			this.thread.Start();
		}
		#endregion
		#region << KeyLayerKey >>
		/// <summary>
		/// Does nothing without a connection. When the edited entry is active, any other active
		/// entry on the same key is cleared: if entry 2 is active at (3,5) and entry 0 is saved
		/// active at (3,5), entry 2 becomes inactive at (0,0).
		/// </summary>
		private void KeyLayerKey()
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				MainWindowViewModel.Instance.EnabledLevel--;

				if (this._key.is_actived == 1)
				{
					for (int i = 0; i < 4; i++)
					{
						if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
						{
							if (NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
								NavigationViewModel.Instance.layer_key[i].row == this._key.row &&
								NavigationViewModel.Instance.layer_key[i].col == this._key.col)
							{
								NavigationViewModel.Instance.layer_key[i].is_actived = 0;
								NavigationViewModel.Instance.layer_key[i].row = 0;
								NavigationViewModel.Instance.layer_key[i].col = 0;
							}
						}
					}
				}

				NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = this._key;
				FullKeyProgViewModel.Instance.RaisePropertyChanged("fullKeyProg");

				// Packet bytes 0 and 1 are 0x8 and 0xC, then entry i fills bytes 2+4i to 4+4i with
				// active flag, row and col; e.g. entry 1 fills bytes 6, 7 and 8.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xC;

				for (int i = 0; i < 4; i++)
				{
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (2 + (i * 4))] = NavigationViewModel.Instance.layer_key[i].is_actived;
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (3 + (i * 4))] = NavigationViewModel.Instance.layer_key[i].row;
					NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (4 + (i * 4))] = NavigationViewModel.Instance.layer_key[i].col;
				}

				// The send queue holds 512 slots, so the write index wraps to 0 after 511.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
		}
		#endregion
		#region << ThreadProc >>
		/// <summary>
		/// Each pass handles at most one entry from each queue, then sleeps about 1 ms. Hook
		/// entries of type 0 pass wParam as the message id and hwnd as the key code.
		/// </summary>
		private void ThreadFunc()
		{
			while (true)
			{
				this.thread_ev.WaitOne();
				// Read once into a local so that a concurrent SAVE or CLOSE nulling the field does
				// not change the hook for the rest of this pass.
				Hook hook = this.hook;
				if (hook != null)
				{
					if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
					{
						if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
						{
							this.KeyboardDetected(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
						}
						else
						{
							while (true)
							{
							}
						}

						hook.hookFIFO.readAddr++;
						// Read indices wrap at MAX_PROG_STEP.
						hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
					}

					if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
					{
						if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
						{
							this.KeyboardClickDetected(
								hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
								hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
								hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
						}
						else
						{
							while (true)
							{
							}
						}

						hook.clickKeyboardFIFO.readAddr++;
						hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
					}
				}

				System.Threading.Thread.Sleep(1);
			}
		}
		#endregion
	}
	#endregion
}

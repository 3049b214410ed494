/*
 * Lets the user pick the "mod" output for one combo-key entry, chosen either by pressing a key or
 * by choosing a mouse action. On OPEN it clones the stored ModKey of the entry at
 * ComboKeyProgViewModel.new_cbk_index into _mod, shows its description and creates a keyboard
 * Hook. A below-normal-priority thread then polls the hook's queues and writes captured keys into
 * _mod, while ModMouseCmd writes mouse actions into it. On SAVE, UpdateCBK copies _mod and the
 * trigger keys into NavigationViewModel.cbkProg, and SendModData then queues three reports in the
 * connected device's send ring. CLOSE and Unloaded drop the hook and deselect the current key
 * without writing _mod anywhere.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Input;
using RenraDex;
using RenraDex.Helpers;
using RenraDex.Keyboard.M64F;

namespace RenraDex.Keyboard.M64F
{
	/// <summary>
	/// View model for the mod editor, reached through the lazy Instance singleton and sharing state
	/// with NavigationViewModel, ComboKeyProgViewModel and CBKTrigViewModel.
	/// </summary>
	public class CBKModViewModel : ViewModelBase
	{
		/// <summary>
		/// Created on each OPEN and set to null by SAVE, CLOSE and unload; the polling thread reads
		/// it, so a null here stops new input from reaching _mod.
		/// </summary>
		public Hook hook;

		/// <summary>
		/// Backing field for Instance, created on first read.
		/// </summary>
		private static CBKModViewModel instance;

		/// <summary>
		/// When true, both Process methods ignore every queued event; no code here sets it.
		/// </summary>
		private bool isHookStop;
		private string desContent;
		/// <summary>
		/// True when the saved mod uses mode 2 and carries an interval.
		/// </summary>
		private bool isHot;
		private ushort interval;
		private RelayCommand modMouseCmd;

		/// <summary>
		/// Working copy of the entry's ModKey, so edits stay out of cbkProg until UpdateCBK clones
		/// it back.
		/// </summary>
		private ModKey _mod;

		/// <summary>
		/// A manual-reset event: once OPEN sets it, it stays signaled, so the polling loop never
		/// blocks again.
		/// </summary>
		private ManualResetEvent show_ev;
		/// <summary>
		/// Created once by ShowInit and reused by every later OPEN.
		/// </summary>
		private Thread show;

		/// <summary>
		/// Lazily creates the shared instance on first get; the setter can replace it.
		/// </summary>
		public static CBKModViewModel Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new CBKModViewModel();
				}
				return instance;
			}

			set
			{
				instance = value;
			}
		}

		/// <summary>
		/// Binds ModMouseCmd, which the view triggers with a text naming the mouse action.
		/// </summary>
		public CBKModViewModel()
		{
			ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
		}
		#region {属性}
		/// <summary>
		/// Plain property with no change notification.
		/// </summary>
		public bool IsHookStop
		{
			get
			{
				return isHookStop;
			}

			set
			{
				isHookStop = value;
			}
		}

		public string DesContent
		{
			get
			{
				return desContent;
			}

			set
			{
				desContent = value;
				OnPropertyChanged("DesContent");
			}
		}

		/// <summary>
		/// Setting true resets Interval to 24, so any stored interval must be assigned after IsHot
		/// (as OPEN does) or it is replaced by 24; setting false leaves Interval unchanged.
		/// </summary>
		public bool IsHot
		{
			get
			{
				return isHot;
			}

			set
			{
				isHot = value;
				if(isHot == true)
				{
					Interval = 24;
				}
				OnPropertyChanged("IsHot");
			}
		}

		public ushort Interval
		{
			get
			{
				return interval;
			}

			set
			{
				interval = value;
				OnPropertyChanged("Interval");
			}
		}
		
		/// <summary>
		/// Loading the page runs the same steps as the OPEN page command.
		/// </summary>
		public override void LoadedCmd_Execute(object parameter)
		{
			PageCmd.Execute("OPEN");
		}

		/// <summary>
		/// Unload teardown: releases the hook, sends HOOK_ED_CMD (the counterpart of the
		/// HOOK_OP_CMD sent at OPEN) only when a connection is selected, deselects the key and
		/// clears key highlights.
		/// </summary>
		public override void UnloadedCmd_Execute(object parameter)
		{
			if(hook!=null)
			{
				hook.HookClear();
				hook = null;
			}
			if ((NavigationViewModel.Instance.conn_index != -1) &&
				(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
			}
			if (ComboKeyProgViewModel.Instance.curKey != null)
			{
				ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
			}
			if (IsHot == true)
			{
				IsHot = false;
			}
			ComboKeyProgViewModel.Instance.KeyDownClear();

		}

		/// <summary>
		/// The string parameter is parsed case-insensitively into ModModePageCmd; Enum.Parse throws
		/// on text that names no member.
		/// </summary>
		public override void PageCmd_Execute(object parameter)
		{
			ModModePageCmd index = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);
			switch (index)
			{
				case ModModePageCmd.OPEN:
					// Cloning keeps edits off the stored entry until SAVE.
					_mod = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
					// Type 0 is a keyboard key addressed by row and column; any other type is read
					// as a mouse action, checked in the order button, wheel, X, Y, and DesContent
					// is left unchanged if all four are zero.
					if (_mod.type == 0)
					{
						DesContent = KeyList.keyStr[_mod.keyRow, _mod.keyCol].ToString();
					}
					else
					{
						if (_mod.mouseButton != 0)
						{
							DesContent = KeyList.mouseStr[_mod.mouseButton];
						}
						else if (_mod.mouseWheel != 0)
						{
							// The wheel is stored as a byte, so the sbyte cast turns 255 into -1:
							// 1 shows wheel-up and 255 shows wheel-down, matching what
							// ModMouseCmd_Execute stores.
							if ((sbyte)_mod.mouseWheel > 0)
							{
								DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
							}
							else
							{
								DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
							}
						}
						else if (_mod.mouseX != 0)
						{
							// Reading the ushort as short gives its sign: 8 stays 8 (right), while
							// 65528 becomes -8 (left).
							if ((short)_mod.mouseX > 0)
							{
								DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
							}
							else
							{
								DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
							}
						}
						else if (_mod.mouseY != 0)
						{
							// A positive Y value is shown as movement down and a negative one as
							// movement up.
							if ((short)_mod.mouseY > 0)
							{
								DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
							}
							else
							{
								DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
							}
						}
					}
					// IsHot is set before Interval, because setting IsHot to true would otherwise
					// overwrite the stored interval with 24.
					if(_mod.mode == 2)
					{
						IsHot = true;
						Interval = _mod.interval;
					}
					else
					{
						IsHot = false;
					}
					// Tells the connected device to start hooking before local key capture begins.
					if ((NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
					{
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
					}
					// The polling thread is started only on the first OPEN.
					if (show == null)
					{
						ShowInit();
					}
					// A fresh keyboard-mode hook for this session; the polling thread picks it up
					// through the hook field.
					hook = new Hook(HookMode.KB);
					// Releases the polling thread; it waits on this event only until the first
					// OPEN.
					show_ev.Set();
					IsEnabled = true;
					break;
				// Clearing the hook first stops the polling thread from changing _mod while
				// SaveMod copies it.
				case ModModePageCmd.SAVE:
					if (hook != null)
					{
						hook.HookClear();
						hook = null;
					}
					SaveMod();
					if(ComboKeyProgViewModel.Instance.curKey != null)
					{
						ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
					}
					break;
				// Closing discards the edits: _mod is simply left behind and overwritten on the
				// next OPEN.
				case ModModePageCmd.CLOSE:
					IsEnabled = false;
					if (hook != null)
					{
						hook.HookClear();
						hook = null;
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
				return modMouseCmd;
			}

			set
			{
				modMouseCmd = value;
			}
		}

		/// <summary>
		/// Clears every mouse field and then sets exactly one, so a mouse mod always has a single
		/// nonzero field, which the priority order in OPEN relies on; unmatched text leaves type 1
		/// with all fields zero and DesContent unchanged.
		/// </summary>
		public void ModMouseCmd_Execute(object parameter)
		{
			_mod.type = 1;
			_mod.mouseButton = 0;
			_mod.mouseWheel = 0;
			_mod.mouseX = 0;
			_mod.mouseY = 0;
			switch (parameter.ToString())
			{
				case "鼠标左键":
					_mod.mouseButton = 1;
					DesContent = KeyList.mouseStr[_mod.mouseButton];
					break;
				case "鼠标右键":
					_mod.mouseButton = 2;
					DesContent = KeyList.mouseStr[_mod.mouseButton];
					break;
				case "鼠标中键":
					// Buttons are stored as 1, 2 and 4, and the same value indexes mouseStr for
					// display.
					_mod.mouseButton = 4;
					DesContent = KeyList.mouseStr[_mod.mouseButton];
					break;
				case "鼠标滚轮上滚":
					_mod.mouseWheel = 1;
					DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
					break;
				case "鼠标滚轮下滚":
					// 255 reads as -1 through the sbyte cast in OPEN, which is shown as
					// wheel-down.
					_mod.mouseWheel = 255;
					DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
					break;
				case "鼠标Y轴上移":
					// The unchecked cast wraps -8 to 65528; OPEN reads it back as -8 through a
					// short cast.
					_mod.mouseY = unchecked((ushort)-8);
					DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
					break;
				case "鼠标Y轴下移":
					_mod.mouseY = (ushort)8;
					DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
					break;
				case "鼠标X轴左移":
					_mod.mouseX = unchecked((ushort)-8);
					DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
					break;
				case "鼠标X轴右移":
					_mod.mouseX = (ushort)8;
					DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
					break;
			}

			return;
		}

		/// <summary>
		/// Runs on the polling thread; the low byte of lParam is a virtual-key code, and
		/// VK_TO_INDEX maps it to a row and column, with 255 in either one meaning the key has no
		/// position and is ignored.
		/// </summary>
		void ProcessModKeyboardKey(int wParam, int lParam)
		{
			if (IsHookStop != true)
			{
				if ((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN))
				{
					byte n_key_r, n_key_c;
					n_key_r = KeyList.VK_TO_INDEX[lParam & 0xff, 0];
					n_key_c = KeyList.VK_TO_INDEX[lParam & 0xff, 1];
					if ((n_key_r != 255) && (n_key_c != 255))
					{
						_mod.type = 0;
						// Lets KeyList adjust the row and column from the full lParam before they
						// are stored.
						KeyList.EnterDetected(lParam, ref n_key_r, ref n_key_c);
						_mod.keyRow = n_key_r;
						_mod.keyCol = n_key_c;
						DesContent = KeyList.keyStr[n_key_r, n_key_c].ToString();
						// Invoke blocks the polling thread until the UI thread has marked the key
						// as pressed on the on-screen keyboard.
						Application.Current.Dispatcher.Invoke(() =>
						{
							ComboKeyProgViewModel.Instance.pkb[n_key_r, n_key_c].IsKeyDown = true;
						});
						return;
					}
				}
				else if ((wParam == Hook.WM_KEYUP) || (wParam == Hook.WM_SYSKEYUP))
				{
					byte n_key_r, n_key_c;
					n_key_r = KeyList.VK_TO_INDEX[lParam & 0xff, 0];
					n_key_c = KeyList.VK_TO_INDEX[lParam & 0xff, 1];
					if ((n_key_r != 255) && (n_key_c != 255))
					{
						KeyList.EnterDetected(lParam, ref n_key_r, ref n_key_c);
						Application.Current.Dispatcher.Invoke(() =>
						{
							ComboKeyProgViewModel.Instance.pkb[n_key_r, n_key_c].IsKeyDown = false;
						});
					}
				}
			}
		}

		/// <summary>
		/// Handles events that already carry a matrix row and column, so no virtual-key lookup or
		/// 255 check is needed; state 1 is a press and any other value is treated as a release.
		/// </summary>
		void ProcessModMouseKey(byte state, byte row, byte col)
		{
			byte key_r, key_c;
			byte n_key_r, n_key_c;

			key_r = row;
			key_c = col;
			n_key_r = key_r;
			n_key_c = key_c;
			if (IsHookStop != true)
			{
				if (state == 1)
				{
					_mod.type = 0;
					_mod.keyRow = n_key_r;
					_mod.keyCol = n_key_c;
					DesContent = KeyList.keyStr[n_key_r, n_key_c].ToString();
					Application.Current.Dispatcher.Invoke(() =>
					{
						ComboKeyProgViewModel.Instance.pkb[n_key_r, n_key_c].IsKeyDown = true;
					});
					return;
				}
				Application.Current.Dispatcher.Invoke(() =>
				{
					ComboKeyProgViewModel.Instance.pkb[n_key_r, n_key_c].IsKeyDown = false;
				});
			}
		}

		#endregion
		#region 显示
		/// <summary>
		/// The event starts unsignaled, so the new thread blocks until OPEN sets it.
		/// </summary>
		void ShowInit()
		{
			show_ev = new ManualResetEvent(false);
			show = new Thread(show_th);
			show.Priority = ThreadPriority.BelowNormal;
			show.Start();
		}

		/// <summary>
		/// Fills three rows of the device's 512-row send ring from cbkProg.key[index], so UpdateCBK
		/// must run first; every row carries 0x08 and 0x0d in bytes 0-1 and the little-endian
		/// res_len in bytes 3-4.
		/// </summary>
		public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
		{
			ushort res_len = ComboKeyProgViewModel.Instance.UpdateCntStep();
			// The first two rows carry the trigger keys: byte 2 is 1 or 2, the first row holds
			// trig_key[0..2] and the second holds trig_key[3..4].
			for (int i = 0; i < 2; i++)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(res_len & 0xff);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((res_len >> 8) & 0xff);

				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

				// Each uint is written little-endian at byte 8 + slot*4; for example, i=1 and j=4
				// gives slot 1, so trig_key[4] fills bytes 12 to 15, and j=5 is skipped by the j<5
				// check.
				for (int j = i * 3; j < i * 3 + 3; j++)
				{
					if (j < 5)
					{
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] & 0xff);
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8) & 0xff);
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16) & 0xff);
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24) & 0xff);
					}
				}
				// Advancing modulo 512 wraps the ring, so row 511 is followed by row 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
			}
			// The third row holds the command: byte 2 is cmd, byte 5 is key_cnt, bytes 6-9 are
			// index, is_actived, the key mode and the mod type, and byte 16 is the mod mode.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(res_len & 0xff);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((res_len >> 8) & 0xff);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;
			// A keyboard mod uses only bytes 10-11 (row and column); a mouse mod uses bytes 10-15
			// for the button, X and Y (each low byte first) and the wheel.
			if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 0)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol;
			}
			else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 1)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
			}
			// The interval goes in bytes 17-18, low byte first, whatever the mode.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval & 0xff);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].mod.interval>>8) & 0xff);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		}


		/// <summary>
		/// Runs only when a connection is selected; the entry's existing mod and media data are
		/// reset before the new data is written and sent, and the list is refreshed last.
		/// </summary>
		void SaveMod()
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				MainWindowViewModel.Instance.EnabledLevel--;
				ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
				ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
				UpdateCBK();
				SendModData(_mod, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
				ComboKeyProgViewModel.Instance.UpdateCBKList();
			}
		}

		/// <summary>
		/// Writes the edit into cbkProg: the trigger keys are copied out of CBKTrigViewModel's
		/// array so later edits there don't change the saved entry, and the entry is marked active
		/// and set to MOD.
		/// </summary>
		void UpdateCBK()
		{
			NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
			NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
			NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
			// Mode 2 stores the Interval value; mode 1 leaves _mod.interval as it was, and
			// SendModData still sends it.
			if(IsHot == true)
			{
				_mod.mode = 2;
				_mod.interval = Interval;
			}
			else
			{
				_mod.mode = 1;
			}
			NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = _mod.Clone();
		}

		/// <summary>
		/// Polling loop: each pass takes at most one entry from each of the hook's two FIFOs, then
		/// sleeps 1 ms; a FIFO is empty when readAddr equals writeAddr.
		/// </summary>
		void show_th()
		{
			while (true)
			{
				show_ev.WaitOne();
				// Reading the field once into a local means a SAVE or CLOSE that sets it to null
				// takes effect only on the next pass.
				Hook hook = this.hook;
				if (hook != null)
				{
					if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
					{
						if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
						{
							// The entry's hwnd field is passed as lParam, so its low byte must
							// hold the virtual-key code.
							ProcessModKeyboardKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
						}
						else
						{
							while (true)
							{

							}
						}
						// The read index wraps at MAX_PROG_STEP, the FIFO length.
						hook.hookFIFO.readAddr++;
						hook.hookFIFO.readAddr = hook.hookFIFO.readAddr % hook.MAX_PROG_STEP;
					}

					// This FIFO delivers key events as row and column positions instead of
					// virtual-key codes.
					if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
					{
						if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
						{
							ProcessModMouseKey(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
						}
						else
						{
							while (true)
							{

							}
						}
						hook.clickKeyboardFIFO.readAddr++;
						hook.clickKeyboardFIFO.readAddr = hook.clickKeyboardFIFO.readAddr % hook.MAX_PROG_STEP;
					}
				}
				Thread.Sleep(1);
			}
		}
		#endregion
	}
}

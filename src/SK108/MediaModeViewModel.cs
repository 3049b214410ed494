/*
 * Assigns a media or application-launch function to the currently selected physical key and sends
 * it to the device. OPEN clones the key's media settings from fullKeyProg into _key and checks the
 * matching flag in MediaKey_Checked. Each button press sets _key's index and data through
 * MeidaKeyCmd. SAVE resets the key's other programming, stores mode 2 with a copy of _key, queues
 * a packet carrying a checksum and reloads the key's display. Close, save and unload each deselect
 * the current key.
 */
namespace RenraDex.Keyboard.SK108
{
	using System;
	using System.Windows;
	using System.Windows.Input;


	using Helpers;

	#region << 类型:  MediaModeViewModel >>
	public class MediaModeViewModel : ViewModelBase
	{
		private static MediaModeViewModel instance;
		private MediaKey _key;

		#region << MediaModeViewModel 实例 >>
		public static MediaModeViewModel Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new MediaModeViewModel();
				}

				return instance;
			}

			set
			{
				instance = value;
			}
		}
		#endregion
		#region << MediaKey_Checked >>
		/// <summary>
		/// Checkbox flags bound to the view; OPEN sets at most one of indices 0 to 11.
		/// </summary>
		private bool[] _mediaKey_Checked = new bool[15];

		public bool[] MediaKey_Checked
		{
			get
			{
				return this._mediaKey_Checked;
			}

			set
			{
				this._mediaKey_Checked = value;
				this.RaisePropertyChanged("MediaKey_Checked");
			}
		}
		#endregion

		public MediaModeViewModel()
		{
			// The command the media buttons bind to, each passing its name as the parameter.
			this.MeidaKeyCmd = new RelayCommand(this.MeidaKeyCmd_Execute);
		}

		#region << LoadedCmd_Execute <<
        /// <summary>
        /// 页面加载完成
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
		{
			// Loading runs the OPEN branch.
			this.PageCmd.Execute(MediaModePageCmd.OPEN.ToString());
		}
		#endregion
		#region << UnloadedCmd_Execute <<
        /// <summary>
        /// 页面卸载
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
		{
			if (FullKeyProgViewModel.Instance.curKey != null)
			{
				FullKeyProgViewModel.Instance.curKey.IsSelected = false;
			}

			FullKeyProgViewModel.Instance.KeyDownClear();

			// OPEN only sets flags and never clears them, so this reset is what leaves a single
			// flag checked on the next OPEN.
			for (int i = 0; i < this._mediaKey_Checked.Length; i++)
			{
				this._mediaKey_Checked[i] = false;
			}
		}
        #endregion
        #region << PageCmd_Execute >>
        /// <summary>
        /// 页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
		{
			// The parameter must be a string naming a MediaModePageCmd, matched without case;
			// otherwise Enum.Parse throws.
			MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);

			switch (cmd)
			{
				case MediaModePageCmd.OPEN:

					// Cloned so that button presses change only _key until SAVE stores it.
					this._key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();

					// Index 1 holds a single data value, mapped to flags 0 to 8; e.g. data 0x02
					// checks flag 1 and data 0x01 checks flag 3. A data value outside the table
					// leaves every flag unchecked.
					if (this._key.index == 0x1)
					{
						switch (this._key.data)
						{
							case 0x00:
								this._mediaKey_Checked[0] = true;
								break;

							case 0x02:
								this._mediaKey_Checked[1] = true;
								break;

							case 0x04:
								this._mediaKey_Checked[2] = true;
								break;

							case 0x01:
								this._mediaKey_Checked[3] = true;
								break;

							case 0x08:
								this._mediaKey_Checked[4] = true;
								break;

							case 0x10:
								this._mediaKey_Checked[5] = true;
								break;

							case 0x20:
								this._mediaKey_Checked[6] = true;
								break;

							case 0x40:
								this._mediaKey_Checked[7] = true;
								break;

							case 0x80:
								this._mediaKey_Checked[8] = true;
								break;
						}
					}
					else if (this._key.index == 0x02)
					{
						switch (this._key.data)
						{
							case 0x2:
								this._mediaKey_Checked[9] = true;
								break;
							case 0x08:
								this._mediaKey_Checked[10] = true;
								break;
							case 0x04:
								this._mediaKey_Checked[11] = true;
								break;
						}
					}

					// Elements changed in place, so one notification refreshes the bindings.
					this.RaisePropertyChanged("MediaKey_Checked");

					this.IsEnabled = true;
					break;

				case MediaModePageCmd.SAVE:
					this.KeyMedia();
					if (FullKeyProgViewModel.Instance.curKey != null)
					{
						FullKeyProgViewModel.Instance.curKey.IsSelected = false;
					}

					break;

				case MediaModePageCmd.CLOSE:
					this.IsEnabled = false;
					if (FullKeyProgViewModel.Instance.curKey != null)
					{
						FullKeyProgViewModel.Instance.curKey.IsSelected = false;
					}

					break;
			}
		}
		#endregion

		#region << MeidaKeyCmd >>
		private RelayCommand _meidaKeyCmd;

		public RelayCommand MeidaKeyCmd
		{
			get
			{
				return this._meidaKeyCmd;
			}

			set
			{
				this._meidaKeyCmd = value;
			}
		}
		#endregion
		#region << MeidaKeyCmd_Execute >>
		public void MeidaKeyCmd_Execute(object parameter)
		{
			// Every press sets is_up_clear to 1. A name not listed below leaves index and data
			// unchanged.
			this._key.is_up_clear = 1;

			//接收参数得到数据
			string temp = parameter.ToString();

			switch (temp)
			{
				case "Mute":
					this._key.index = 0x1;
					this._key.data = 0x00;
					break;
				case "VolumeDecrement":
					this._key.index = 0x1;
					this._key.data = 0x01;
					this._key.is_up_clear = 1;
					break;
				case "VolumeIncrement":
					this._key.index = 0x1;
					this._key.data = 0x02;
					this._key.is_up_clear = 1;
					break;
				case "Play":
					this._key.index = 0x1;
					this._key.data = 0x04;
					this._key.is_up_clear = 1;
					break;
				case "Pause":
					this._key.index = 0x1;
					this._key.data = 0x08;
					break;
				case "Stop":
					this._key.index = 0x1;
					this._key.data = 0x10;
					break;
				// For example, "Next" gives index 1 and data 0x40, which OPEN later maps back to
				// flag 7.
				case "Previous":
					this._key.index = 0x1;
					this._key.data = 0x20;
					break;
				case "Next":
					this._key.index = 0x1;
					this._key.data = 0x40;
					break;
				case "Eject":
					this._key.index = 0x1;
					this._key.data = 0x80;
					break;
				case "AL_Keyboard_Layout":
					this._key.index = 0x2;
					this._key.data = 0x2;
					break;
				case "AL_Consumer_Control_Configuration":
					this._key.index = 0x2;
					this._key.data = 0x8;
					break;
				case "AL_Email_Reader":
					this._key.index = 0x2;
					this._key.data = 0x4;
					break;
			}
		}
		#endregion
		#region << KeyMedia >>
		/// <summary>
		/// Does nothing without a connection. The key's programmed steps and modifiers are reset
		/// before its mode is set to 2 and the media clone is stored.
		/// </summary>
		private void KeyMedia()
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				MainWindowViewModel.Instance.EnabledLevel--;

				FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
				FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

				NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x2;
				NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = this._key.Clone();

				//发送数据
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
				// Byte 0 is 0x8 and byte 1 is 0x3 for a media assignment.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x3;

				// UpdateAllStep runs after the new mode and media are stored. Its 16-bit result is
				// split little-endian into bytes 18 and 19; e.g. 0x1234 gives 0x34 then 0x12.
				ushort usChkSum = FullKeyProgViewModel.Instance.UpdateAllStep();
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)usChkSum;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(usChkSum >> 8);

				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;

				// High nibble is locked and low nibble is the mode; with locked 1 and mode 2 the
				// byte is 0x12.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode);

				// Bytes 6 to 8 carry index, data and is_up_clear.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = this._key.index;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this._key.data;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this._key.is_up_clear;

				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				// The send queue has 512 slots, so the write index wraps to 0 after 511.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

				// Refreshes the on-screen key from the stored settings.
				FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
			}
		}
		#endregion
	}
	#endregion
}

/*
 * Lets the user assign one media or application action to the selected physical key and sends it
 * to the device. OPEN clones the key's stored MediaKey into media_key and ticks the matching entry
 * of MediaKey_Checked from its index and data pair. Button clicks arrive through MeidaKeyCmd and
 * overwrite media_key. SAVE resets the key, sets mode 2, stores a clone of media_key, queues one
 * record in the device send ring, and reloads the key. Unloading deselects the key, clears
 * highlights and clears every check flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helpers;

namespace RenraDex.Keyboard.U87
{
	public class MediaModeViewModel : ViewModelBase
	{
		public MediaModeViewModel()
		{
			// Every media button is bound to this one command, which gets the button's action name
			// as its parameter.
			this.MeidaKeyCmd = new RelayCommand(new Action<object>(this.MeidaKeyCmd_Execute));
		}

		public bool[] MediaKey_Checked
		{
			get
			{
				return this.MediaKey_Checked2;
			}
			set
			{
				this.MediaKey_Checked2 = value;
				base.OnPropertyChanged("MediaKey_Checked");
			}
		}

		public static MediaModeViewModel Instance
		{
			get
			{
				if (MediaModeViewModel.Instance2 == null)
				{
					MediaModeViewModel.Instance2 = new MediaModeViewModel();
				}
				return MediaModeViewModel.Instance2;
			}
			set
			{
				MediaModeViewModel.Instance2 = value;
			}
		}

		public override void LoadedCmd_Execute(object parameter)
		{
			base.PageCmd.Execute("OPEN");
		}

		public override void UnloadedCmd_Execute(object parameter)
		{
			if (FullKeyProgViewModel.Instance.curKey != null)
			{
				FullKeyProgViewModel.Instance.curKey.IsSelected = false;
			}
			FullKeyProgViewModel.Instance.KeyDownClear();
			// OPEN only ever sets a flag to true, so clearing all of them here keeps an old tick
			// from showing when another key is opened.
			for (int i = 0; i < this.MediaKey_Checked2.Length; i++)
			{
				this.MediaKey_Checked2[i] = false;
			}
		}

		public override void PageCmd_Execute(object parameter)
		{
			// The parameter must be a string naming a MediaModePageCmd member, matched ignoring
			// case; any other name makes Enum.Parse throw.
			MediaModePageCmd mediaModePageCmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
			switch (mediaModePageCmd)
			{
			case MediaModePageCmd.OPEN:
				// Editing a clone leaves the stored key unchanged until SAVE, so CLOSE discards
				// the choices.
				this.media_key = NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
				// The pairs are the reverse of MeidaKeyCmd_Execute: index 1 with data 0, 2, 4, 1,
				// 8, 16, 32, 64, 128 ticks entries 0 to 8, and index 2 with data 2, 8, 4 ticks
				// entries 9 to 11. For example index 1, data 1 (EXPLORER) ticks entry 3. Any other
				// pair ticks nothing.
				if (this.media_key.index == 1)
				{
					switch (this.media_key.data)
					{
					case 0:
						this.MediaKey_Checked2[0] = true;
						break;
					case 2:
						this.MediaKey_Checked2[1] = true;
						break;
					case 4:
						this.MediaKey_Checked2[2] = true;
						break;
					case 1:
						this.MediaKey_Checked2[3] = true;
						break;
					case 8:
						this.MediaKey_Checked2[4] = true;
						break;
					case 16:
						this.MediaKey_Checked2[5] = true;
						break;
					case 32:
						this.MediaKey_Checked2[6] = true;
						break;
					case 64:
						this.MediaKey_Checked2[7] = true;
						break;
					case 128:
						this.MediaKey_Checked2[8] = true;
						break;
					}
				}
				else if (this.media_key.index == 2)
				{
					switch (this.media_key.data)
					{
					case 2:
						this.MediaKey_Checked2[9] = true;
						break;
					case 8:
						this.MediaKey_Checked2[10] = true;
						break;
					case 4:
						this.MediaKey_Checked2[11] = true;
						break;
					}
				}
				// The array is changed in place, so the change is raised here by hand for the view
				// to reread it.
				base.OnPropertyChanged("MediaKey_Checked");
				base.IsEnabled = true;
				break;
			case MediaModePageCmd.SAVE:
				this.ConfigKeyMedia();
				if (FullKeyProgViewModel.Instance.curKey != null)
				{
					FullKeyProgViewModel.Instance.curKey.IsSelected = false;
				}
				break;
			case MediaModePageCmd.CLOSE:
				base.IsEnabled = false;
				if (FullKeyProgViewModel.Instance.curKey != null)
				{
					FullKeyProgViewModel.Instance.curKey.IsSelected = false;
				}
				break;
			}
		}

		public RelayCommand MeidaKeyCmd
		{
			get
			{
				return this.MeidaKeyCmd2;
			}
			set
			{
				this.MeidaKeyCmd2 = value;
			}
		}

		/// <summary>
		/// Each name sets index 1 or 2 and one data value; unknown names leave media_key unchanged.
		/// Nothing is stored or sent until SAVE.
		/// </summary>
		public void MeidaKeyCmd_Execute(object parameter)
		{
			string text = parameter.ToString();
			switch (text)
			{
			case "SHUTDOWN":
				this.media_key.index = 1;
				this.media_key.data = 0;
				break;
			case "EXPLORER":
				this.media_key.index = 1;
				this.media_key.data = 1;
				break;
			case "VOLUP":
				this.media_key.index = 1;
				this.media_key.data = 2;
				break;
			case "VOLDOWN":
				this.media_key.index = 1;
				this.media_key.data = 4;
				break;
			case "NEXT":
				this.media_key.index = 1;
				this.media_key.data = 8;
				break;
			case "PREV":
				this.media_key.index = 1;
				this.media_key.data = 16;
				break;
			case "PALY":
				this.media_key.index = 1;
				this.media_key.data = 32;
				break;
			case "STOP":
				this.media_key.index = 1;
				this.media_key.data = 64;
				break;
			case "MUTE":
				this.media_key.index = 1;
				this.media_key.data = 128;
				break;
			case "COMPUTER":
				this.media_key.index = 2;
				this.media_key.data = 2;
				break;
			case "MAIL":
				this.media_key.index = 2;
				this.media_key.data = 8;
				break;
			case "WWWSEARCH":
				this.media_key.index = 2;
				this.media_key.data = 4;
				break;
			}
		}

		/// <summary>
		/// Builds one record at writeAddr in the device send ring: bytes 0 and 1 are fixed header
		/// values, byte 2 the command, bytes 4 and 5 the step count from UpdateAllStep, low byte
		/// first, byte 6 the row, byte 7 the column, byte 8 the lock and mode, bytes 9 and 10 the
		/// media index and data. It checks neither conn_index nor hidDev.
		/// </summary>
		public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
		{
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
			ushort num = FullKeyProgViewModel.Instance.UpdateAllStep();
			// A step count of 0x0123 is written as 0x23 in byte 4 and 0x01 in byte 5.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)num;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(num >> 8);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
			// Lock goes in the high nibble and mode in the low one: locked 1 with mode 2 gives
			// 0x12, which is 18.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[(int)phy_row, (int)phy_col].locked << 4 | NavigationViewModel.Instance.fullKeyProg.key[(int)phy_row, (int)phy_col].mode);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
			// The send buffer has 512 entries: from 511, writeAddr wraps to 0.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
		}

		private void ConfigKeyMedia()
		{
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				MainWindowViewModel instance = MainWindowViewModel.Instance;
				int enabledLevel = instance.EnabledLevel;
				// EnabledLevel is lowered before the device write.
				instance.EnabledLevel = enabledLevel - 1;
				// The two resets run before mode and media are written, so SendMediaData reads
				// mode 2 when it builds byte 8.
				FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
				FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
				NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
				// A clone of the working copy is stored here, so later clicks do not change the
				// stored key.
				NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].media = this.media_key.Clone();
				this.SendMediaData(this.media_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
				// The key is reloaded after the record is queued, so it reflects the stored mode
				// and media.
				FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
			}
		}

		private static MediaModeViewModel Instance2;

		/// <summary>
		/// Only entries 0 to 11 are set in this class.
		/// </summary>
		private bool[] MediaKey_Checked2 = new bool[15];

		/// <summary>
		/// Working copy edited by the buttons and only stored, as a clone, on SAVE.
		/// </summary>
		private MediaKey media_key;

		private RelayCommand MeidaKeyCmd2;
	}
}

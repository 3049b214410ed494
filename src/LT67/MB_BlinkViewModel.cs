/*
 * Exposes the blink lighting settings held in NavigationViewModel.Instance.mixButtom.blink for
 * binding, and streams them to the connected keyboard. Setters write straight into that shared
 * struct and increment newTaskID. OPEN switches the shared MB_Mode to BLINK, Sets mre and enables
 * the page; CLOSE resets mre and disables it. PageThread_Proc packs direction, speed, the
 * custom-RGB flag and the color into one row of the connection's circular send buffer, then
 * advances the write address.
 */
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_BlinkViewModel : Helpers.ViewModelBase
	{
		static MB_BlinkViewModel _Instance;
		#region 单例模式
		/// <summary>
		/// Created on first read. The setter can replace the shared instance, or clear it so the
		/// next read builds a new one.
		/// </summary>
		public static MB_BlinkViewModel Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new MB_BlinkViewModel();
				}
				return _Instance;
			}
			set { _Instance = value; }
		}
		#endregion

		/// <summary>
		/// Stored as ushort, so only values from 0 to 65535 round-trip. Writing the current value
		/// returns early and leaves newTaskID unchanged.
		/// </summary>
		public int BlinkSpeed
		{
			get { return (int)NavigationViewModel.Instance.mixButtom.blink.speed1; }
			set
			{
				if (NavigationViewModel.Instance.mixButtom.blink.speed1 == value)
					return;

				NavigationViewModel.Instance.mixButtom.blink.speed1 = (ushort)value;
				newTaskID++;
			}
		}
		public SolidColorBrush BlinkColor
		{
			// Builds a new brush from the stored r, g and b each time it is read.
			get
			{
				return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.blink.r,
					NavigationViewModel.Instance.mixButtom.blink.g, NavigationViewModel.Instance.mixButtom.blink.b));
			}
			set
			{
				// Changes are dropped unless IsEnabled, which OPEN sets and CLOSE clears. An
				// identical color returns before newTaskID moves.
				if (IsEnabled)
				{
					if (NavigationViewModel.Instance.mixButtom.blink.r == value.Color.R &&
						NavigationViewModel.Instance.mixButtom.blink.g == value.Color.G
						&& NavigationViewModel.Instance.mixButtom.blink.b == value.Color.B)
						return;

					NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
					NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
					NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;
					newTaskID++;
				}
			}
		}

		public byte IsCustomRGB
		{
			get { return NavigationViewModel.Instance.mixButtom.blink.isCustomRGB; }
			// Unlike speed and color, this setter increments newTaskID even when the value is
			// unchanged.
			set { NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value; newTaskID++; }
		}

		/// <summary>
		/// Blink移动方向
		/// </summary>
		public byte Dir
		{
			get { return NavigationViewModel.Instance.mixButtom.blink.dir; }
			set { NavigationViewModel.Instance.mixButtom.blink.dir = value; newTaskID++; }
		}

		#region 页面事件
		public override void LoadedCmd_Execute(object parameter)
		{
			PageCmd.Execute("OPEN");
		}

		public override bool PageCmd_CanExecute(object parameter)
		{
			return true;
		}

		public override void PageCmd_Execute(object parameter)
		{
			// Case-insensitive parse; an unknown name throws ArgumentException. Any parsed value
			// other than OPEN or CLOSE matches no case and does nothing.
			MB_BlinkPageCmd PageCmd = (MB_BlinkPageCmd)System.Enum.Parse(
				typeof(MB_BlinkPageCmd), (string)parameter, true);

			switch (PageCmd)
			{
				case MB_BlinkPageCmd.OPEN:
					// PageThreadInit runs only while tPage is null, so reopening the page skips
					// it.
					if(tPage == null)
						PageThreadInit(30);
					mre.Set();
					NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BLINK;
					newTaskID++;
					IsEnabled = true;
					break;
				case MB_BlinkPageCmd.CLOSE:
					mre.Reset();
					IsEnabled = false;
					break;
			}

		}
		#endregion

		#region EvlaviaTEST
		public override void PageThread_Proc()
		{
			// Nothing is queued while conn_index is -1.
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				//发射跑马灯
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 18;
				// Byte 3 carries Dir; the breath, bump and cross pages leave this byte unwritten.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
				// Speed is split little-endian: 300 puts 44 in byte 4 and 1 in byte 5. Bytes 6 and
				// 7 are not written.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
				// Each channel read calls BlinkColor again, building a fresh brush from the same
				// stored values.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

				// Increments the address, then wraps it modulo 512, so 511 goes to 0. This happens
				// only after the whole row is filled.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512);
			}
		}
		#endregion
	}
}

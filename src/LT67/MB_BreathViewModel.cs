/*
 * Binds the breath lighting settings stored in NavigationViewModel.Instance.mixButtom.breath and
 * sends them to the connected keyboard. Each setter writes into that shared struct and increments
 * newTaskID. OPEN selects the BREATH mode, Sets mre and enables the page; CLOSE resets mre and
 * disables it. PageThread_Proc fills one send-buffer row with speed, the custom-RGB flag and the
 * color, with no direction byte, and then advances the write address.
 */
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_BreathViewModel : Helpers.ViewModelBase
	{
		static MB_BreathViewModel _Instance;
		#region 单例模式
		/// <summary>
		/// Lazily built on first read. Setting null forces a new instance on the next read.
		/// </summary>
		public static MB_BreathViewModel Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new MB_BreathViewModel();
				}
				return _Instance;
			}
			set { _Instance = value; }
		}
		#endregion

		public int BreathSpeed
		{
			get { return (int)NavigationViewModel.Instance.mixButtom.breath.speed1; }
			set
			{
				// A repeated value returns before newTaskID is touched. The ushort cast means only
				// 0–65535 survive the store.
				if (NavigationViewModel.Instance.mixButtom.breath.speed1 == value)
					return;

				NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
				newTaskID++;
			}
		}
		public SolidColorBrush BreathColor
		{
			// Each read returns a new brush made from the stored channels.
			get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r,
					NavigationViewModel.Instance.mixButtom.breath.g,
					NavigationViewModel.Instance.mixButtom.breath.b)); }
			set
			{
				// Ignored while IsEnabled is false, i.e. before OPEN or after CLOSE. The same
				// color leaves newTaskID as it was.
				if (IsEnabled)
				{
					if (NavigationViewModel.Instance.mixButtom.breath.r == value.Color.R &&
						NavigationViewModel.Instance.mixButtom.breath.g == value.Color.G
						&& NavigationViewModel.Instance.mixButtom.breath.b == value.Color.B)
						return;

					NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
					NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
					NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;

					newTaskID++;
				}
			}
		}

		public byte IsCustomRGB
		{
			get { return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB; }
			// This setter bumps newTaskID on every assignment, even when the value is the same.
			set { NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value; newTaskID++; }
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
			// The command name is matched without regard to case; a name that is not in
			// MB_BreathPageCmd throws ArgumentException.
			MB_BreathPageCmd PageCmd = (MB_BreathPageCmd)System.Enum.Parse(
				typeof(MB_BreathPageCmd), (string)parameter, true);

			switch (PageCmd)
			{
				case MB_BreathPageCmd.OPEN:
					// PageThreadInit is called only when tPage is still null.
					if(tPage == null)
						PageThreadInit(30);
					mre.Set();
					NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
					newTaskID++;
					IsEnabled = true;
					break;
				case MB_BreathPageCmd.CLOSE:
					mre.Reset();
					IsEnabled = false;
					break;
			}
		}

		#endregion

		#region EvlaviaTEST
		public override void PageThread_Proc()
		{
			// With conn_index at -1, the buffer is left untouched.
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				//发射呼吸
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
				// This page puts 3 in byte 2 and leaves byte 3 unwritten.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
				// Low byte first: a speed of 520 gives 8 in byte 4 and 2 in byte 5.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
				// Each channel comes from a separate BreathColor read, so three brushes are built
				// from the stored values.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

				// The slot advances only after the row is complete, wrapping at 512 so that 511
				// returns to 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512);
			}
		}
		#endregion
	}
}

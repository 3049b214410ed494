/*
 * Holds the bump lighting page, whose speed, color and custom-RGB flag live in
 * NavigationViewModel.Instance.mixButtom.bump. Each change goes straight to that shared struct and
 * increments newTaskID. OPEN makes BUMP the shared MB_Mode, Sets mre and enables editing; CLOSE
 * resets mre and disables it. PageThread_Proc writes the current values into one row of the
 * connection's circular send buffer and moves the write address on.
 */
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_BumpViewModel : Helpers.ViewModelBase
	{
		static MB_BumpViewModel _Instance;
		#region 单例模式
		/// <summary>
		/// Created the first time it is read; the setter may swap in another instance or null.
		/// </summary>
		public static MB_BumpViewModel Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new MB_BumpViewModel();
				}
				return _Instance;
			}
			set { _Instance = value; }
		}
		#endregion

		public int BumpSpeed
		{
			get { return (int)NavigationViewModel.Instance.mixButtom.bump.speed1; }
			set
			{
				// Writing the stored value again exits early. Values above 65535 do not survive
				// the ushort cast.
				if (NavigationViewModel.Instance.mixButtom.bump.speed1 == value)
					return;

				NavigationViewModel.Instance.mixButtom.bump.speed1 = (ushort)value;
				newTaskID++;
			}
		}
		public SolidColorBrush BumpColor
		{
			// Each read builds a new brush from the three stored bytes.
			get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.bump.r,
					NavigationViewModel.Instance.mixButtom.bump.g,
					NavigationViewModel.Instance.mixButtom.bump.b)); }
			set
			{
				// Edits count only while IsEnabled is true. An unchanged color returns before
				// newTaskID is incremented.
				if (IsEnabled)
				{
					if (NavigationViewModel.Instance.mixButtom.bump.r == value.Color.R &&
						NavigationViewModel.Instance.mixButtom.bump.g == value.Color.G
						&& NavigationViewModel.Instance.mixButtom.bump.b == value.Color.B)
						return;

					NavigationViewModel.Instance.mixButtom.bump.r = value.Color.R;
					NavigationViewModel.Instance.mixButtom.bump.g = value.Color.G;
					NavigationViewModel.Instance.mixButtom.bump.b = value.Color.B;
					newTaskID++;
				}
			}
		}

		public byte IsCustomRGB
		{
			get { return NavigationViewModel.Instance.mixButtom.bump.isCustomRGB; }
			// newTaskID is incremented here even if the flag keeps its value.
			set { NavigationViewModel.Instance.mixButtom.bump.isCustomRGB = value; newTaskID++; }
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
			// The parse ignores case; an unknown name throws ArgumentException, and a non-string
			// parameter fails the cast.
			MB_BumpPageCmd PageCmd = (MB_BumpPageCmd)System.Enum.Parse(
				typeof(MB_BumpPageCmd), (string)parameter, true);

			switch (PageCmd)
			{
				case MB_BumpPageCmd.OPEN:
					// PageThreadInit runs only if tPage is null.
					if(tPage == null)
						PageThreadInit(30);
					mre.Set();
					NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BUMP;
					newTaskID++;
					IsEnabled = true;
					break;
				case MB_BumpPageCmd.CLOSE:
					mre.Reset();
					IsEnabled = false;
					break;
			}
		}

		#endregion

		#region EvlaviaTEST
		public override void PageThread_Proc()
		{
			// Skipped entirely while conn_index is -1.
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				//发射心跳
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
				// The value in byte 2 is 15 on this page; byte 3 is not set.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 15;
				// Little-endian split, e.g. 1000 gives 232 in byte 4 and 3 in byte 5. Bytes 6 and
				// 7 are left as they are.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
				// Every channel read calls BumpColor again, which constructs a new brush from the
				// same stored values.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;

				// The address moves once the row is filled, wrapping modulo 512, e.g. 511 becomes
				// 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512);
			}
		}
		#endregion
	}
}

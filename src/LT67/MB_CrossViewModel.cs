/*
 * Serves the cross lighting page, whose settings live in
 * NavigationViewModel.Instance.mixButtom.cross. Setters store directly into that shared struct and
 * increment newTaskID. OPEN sets the shared MB_Mode to CROSS, Sets mre and enables the page; CLOSE
 * resets mre and disables it. PageThread_Proc copies speed, the custom-RGB flag and the color into
 * one row of the connection's circular send buffer and then advances the write address.
 */
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_CrossViewModel : Helpers.ViewModelBase
	{
		static MB_CrossViewModel _Instance;
		#region 单例模式
		/// <summary>
		/// Instantiated on first access; assigning null causes a new instance to be created on the
		/// next read.
		/// </summary>
		public static MB_CrossViewModel Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new MB_CrossViewModel();
				}
				return _Instance;
			}
			set { _Instance = value; }
		}
		#endregion

		public int CrossSpeed
		{
			get { return (int)NavigationViewModel.Instance.mixButtom.cross.speed1; }
			set
			{
				// If the new value equals the stored one, the setter returns and newTaskID stays
				// the same. The value is stored as ushort, so only 0–65535 are kept intact.
				if (NavigationViewModel.Instance.mixButtom.cross.speed1 == value)
					return;

				NavigationViewModel.Instance.mixButtom.cross.speed1 = (ushort)value;
				newTaskID++;
			}
		}
		public SolidColorBrush CrossColor
		{
			// Returns a freshly made brush from the stored r, g and b.
			get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.cross.r,
					NavigationViewModel.Instance.mixButtom.cross.g,
					NavigationViewModel.Instance.mixButtom.cross.b)); }
			set
			{
				// No effect while IsEnabled is false. Setting the same color returns before
				// newTaskID increments.
				if (IsEnabled)
				{
					if (NavigationViewModel.Instance.mixButtom.cross.r == value.Color.R &&
						NavigationViewModel.Instance.mixButtom.cross.g == value.Color.G
						&& NavigationViewModel.Instance.mixButtom.cross.b == value.Color.B)
						return;

					NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
					NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
					NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;

					newTaskID++;
				}
			}
		}

		public byte IsCustomRGB
		{
			get { return NavigationViewModel.Instance.mixButtom.cross.isCustomRGB; }
			// This setter has no equality check, so newTaskID rises on every assignment.
			set { NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value; newTaskID++; }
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
			// Case-insensitive; a string outside MB_CrossPageCmd throws ArgumentException, and a
			// parsed value that is neither OPEN nor CLOSE falls through silently.
			MB_CrossPageCmd PageCmd = (MB_CrossPageCmd)System.Enum.Parse(
				typeof(MB_CrossPageCmd), (string)parameter, true);

			switch (PageCmd)
			{
				case MB_CrossPageCmd.OPEN:
					// PageThreadInit is skipped once tPage is set.
					if(tPage == null)
						PageThreadInit(30);
					mre.Set();
					NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.CROSS;
					newTaskID++;
					IsEnabled = true;
					break;
				case MB_CrossPageCmd.CLOSE:
					mre.Reset();
					IsEnabled = false;
					break;
			}

		}


		#endregion

		#region EvlaviaTEST
		public override void PageThread_Proc()
		{
			// No row is written while conn_index is -1.
			if (NavigationViewModel.Instance.conn_index != -1)
			{
				//发射交叉灯
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
				// Byte 2 holds 14 on this page; byte 3 is never written here.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 14;
				// Stored low byte first: a speed of 300 sends 44 in byte 4 and 1 in byte 5.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)CrossSpeed;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(CrossSpeed >> 8);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
				// Each channel is read through a separate CrossColor call, and each call builds a
				// new brush.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;

				// Only after bytes 0–11 are written does the address advance, wrapping modulo 512
				// so that 511 goes back to 0.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 512);
			}
		}
		#endregion
	}
}

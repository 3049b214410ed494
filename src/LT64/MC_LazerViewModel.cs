/*
 * Reads and writes the lazer speed, colour and custom-colour flag directly on
 * NavigationViewModel.Instance.mixCircle.lazer, with no local copy. Changes to those values
 * increment the inherited newTaskID counter. OPEN starts the page thread only once, calls mre.Set,
 * sets MC_Mode to lazer and enables the view. CLOSE reverses the mre and IsEnabled steps.
 * PageThread_Proc writes the current settings as one row into the active connection's send buffer.
 */
using RenraDex.Properties;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT64
{
	public class MC_LazerViewModel : Helpers.ViewModelBase
	{
		/// <summary>
		/// 单例VM
		/// </summary>
		private static MC_LazerViewModel _Instance;
		/// <summary>
		/// On first access the getter creates the instance; assigning null lets the next access
		/// create another.
		/// </summary>
		public static MC_LazerViewModel Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new MC_LazerViewModel();
				}
				return _Instance;
			}
			set
			{
				_Instance = value;
			}
		}

        public int LazerSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.lazer.speed1;
            }
            set
            {
                // The stored ushort is widened to int for this test, so assigning the current
                // speed leaves newTaskID untouched.
                if (NavigationViewModel.Instance.mixCircle.lazer.speed1 != value)
                {
                    // Values outside 0 to 65535 wrap when cast: 65536 becomes 0, and -2 becomes
                    // 65534.
                    NavigationViewModel.Instance.mixCircle.lazer.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush LazerColor
        {
            get
            {
                // A new, fully opaque brush is built on every read from the stored r, g and b
                // bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.lazer.r,
                                                            NavigationViewModel.Instance.mixCircle.lazer.g,
                                                            NavigationViewModel.Instance.mixCircle.lazer.b));
            }
            set
            {
                // All three channels are written together whenever any one of them differs. Alpha
                // is ignored, and a null brush fails with NullReferenceException.
                if (NavigationViewModel.Instance.mixCircle.lazer.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.lazer.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.lazer.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixCircle.lazer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.lazer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.lazer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB;
            }
            set
            {
                // No equality check is made here, so writing the same flag still increments
                // newTaskID.
                NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_LazerPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed ignoring case. A name that is not a MC_LazerPageCmd member
            // throws ArgumentException, and a non-string parameter fails the cast.
            switch ((MC_LazerPageCmd)Enum.Parse(typeof(MC_LazerPageCmd), (string)parameter, true))
            {
                case MC_LazerPageCmd.OPEN:
                    // The thread is initialised once; repeated OPEN commands only call mre.Set
                    // again and reapply the mode.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (ushort)MC_MODE_CMD.LAZER;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_LazerPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With no connection index (-1), the method returns without touching any buffer.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Layout of the row at writeAddr: bytes 0 and 1 are constants, byte 3 is the mode,
                // bytes 4 and 5 are the speed, byte 8 is the flag, and bytes 9 to 11 are the
                // colour. Bytes 2, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.LAZER;
                // The speed is split little-endian: 1000 (0x03E8) gives 0xE8 in byte 4 and 0x03 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ushort)LazerSpeed & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((ushort)LazerSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LazerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LazerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LazerColor.Color.B;
                // The modulo keeps writeAddr within 0 to 511, so after row 511 writing continues
                // at row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Binds the timer speed, colour and custom-colour flag directly to
 * NavigationViewModel.Instance.mixCircle.timer, so the values live only there. The speed and
 * colour setters bump the inherited newTaskID counter when a value changes, and the flag setter
 * bumps it every time. OPEN sets up the page thread once, calls mre.Set, selects timer mode and
 * enables the view; CLOSE calls mre.Reset and disables it. PageThread_Proc serialises the current
 * values into one row of the active connection's send buffer.
 */
using RenraDex.Properties;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT64
{
	public class MC_TimerViewModel : Helpers.ViewModelBase
	{
		/// <summary>
		/// 单例VM
		/// </summary>
		private static MC_TimerViewModel _Instance;
		/// <summary>
		/// Created on first use; the setter can replace the shared instance, and null triggers a
		/// rebuild on the next read.
		/// </summary>
		public static MC_TimerViewModel Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new MC_TimerViewModel();
				}
				return _Instance;
			}
			set
			{
				_Instance = value;
			}
		}

        public int TimerSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.timer.speed1;
            }
            set
            {
                // The comparison is done on ints, so writing the current speed leaves newTaskID
                // unchanged.
                if (NavigationViewModel.Instance.mixCircle.timer.speed1 != value)
                {
                    // The cast truncates to 16 bits: 65537 is stored as 1.
                    NavigationViewModel.Instance.mixCircle.timer.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush TimerColor
        {
            get
            {
                // Each read creates a new brush with alpha 255 from the three stored bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.timer.r,
                                                            NavigationViewModel.Instance.mixCircle.timer.g,
                                                            NavigationViewModel.Instance.mixCircle.timer.b));
            }
            set
            {
                // Only a difference in R, G or B triggers a write. Alpha is dropped, and a null
                // brush throws NullReferenceException.
                if (NavigationViewModel.Instance.mixCircle.timer.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.timer.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.timer.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixCircle.timer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.timer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.timer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.timer.isCustomRGB;
            }
            set
            {
                // There is no equality check, so each assignment bumps newTaskID.
                NavigationViewModel.Instance.mixCircle.timer.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_TimerPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive. An unknown name throws ArgumentException, and a
            // non-string parameter fails the cast.
            switch ((MC_TimerPageCmd)Enum.Parse(typeof(MC_TimerPageCmd), (string)parameter, true))
            {
                case MC_TimerPageCmd.OPEN:
                    // Only the first OPEN builds the thread; later opens call mre.Set again and
                    // reapply the timer mode.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (ushort)MC_MODE_CMD.TIMER;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_TimerPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // The method writes nothing when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The row holds constants in bytes 0 and 1, the mode in byte 3, the speed in bytes
                // 4 and 5, the flag in byte 8 and the colour in bytes 9 to 11. Bytes 2, 6 and 7
                // are left untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.TIMER;
                // The speed is little-endian: 600 (0x0258) puts 0x58 in byte 4 and 0x02 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ushort)TimerSpeed & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((ushort)TimerSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = TimerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = TimerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = TimerColor.Color.B;
                // The increment and modulo keep writeAddr in 0 to 511, so the buffer is reused as
                // a 512-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

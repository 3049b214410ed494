/*
 * Exposes the star speed as a property backed directly by
 * NavigationViewModel.Instance.mixCircle.star.speed1. Changing the speed bumps the inherited
 * newTaskID counter. OPEN starts the page thread once, calls mre.Set, selects star mode and
 * enables the view; CLOSE calls mre.Reset and disables it. PageThread_Proc writes the mode and
 * speed into one row of the active connection's 512-row send ring.
 */
using RenraDex.Properties;
using System;

namespace RenraDex.Keyboard.LT64
{
	public class MC_StarViewModel : Helpers.ViewModelBase
	{
		/// <summary>
		/// 单例VM
		/// </summary>
		private static MC_StarViewModel _Instance;
		/// <summary>
		/// Created lazily; setting null makes the next read construct a new instance.
		/// </summary>
		public static MC_StarViewModel Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new MC_StarViewModel();
				}
				return _Instance;
			}
			set
			{
				_Instance = value;
			}
		}

        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.star.speed1;
            }
            set
            {
                // The comparison runs on int values, so an unchanged speed does not bump
                // newTaskID.
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    // Out-of-range ints wrap in the cast: 70000 is stored as 4464.
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_StarPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A case-insensitive parse; names that are not MC_StarPageCmd members throw
            // ArgumentException.
            switch ((MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true))
            {
                case MC_StarPageCmd.OPEN:
                    // Only the first OPEN initialises the thread; repeated opens call mre.Set
                    // again and reapply the mode.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (ushort)MC_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StarPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, the method writes nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Only bytes 0, 1, 3, 4 and 5 of the row are set. Bytes 2 and 6 onward keep their
                // earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.STAR;
                // The speed goes in low byte first: 500 (0x01F4) puts 0xF4 in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ushort)StarSpeed & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((ushort)StarSpeed >> 8);
                // The increment plus modulo wraps writeAddr from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Binds the normally colour and custom-colour flag directly to
 * NavigationViewModel.Instance.mixCircle.normally. There is no speed setting. A colour change
 * bumps the inherited newTaskID counter and also sets MC_Mode back to normally through
 * QueryLightMode. OPEN creates the page thread once, calls mre.Set, selects normally mode and
 * enables the view, and CLOSE calls mre.Reset and disables it. PageThread_Proc appends one row of
 * these settings to the active connection's send ring buffer.
 */
using RenraDex.Properties;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT64
{
	public class MC_NormallyViewModel : Helpers.ViewModelBase
	{
		/// <summary>
		/// 单例VM
		/// </summary>
		private static MC_NormallyViewModel _Instance;
		/// <summary>
		/// Created on first read; the public setter can swap in another instance or clear it so the
		/// next read rebuilds one.
		/// </summary>
		public static MC_NormallyViewModel Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new MC_NormallyViewModel();
				}
				return _Instance;
			}
			set
			{
				_Instance = value;
			}
		}
        public SolidColorBrush NormallyColor
        {
            get
            {
                // Every read returns a new opaque brush, because FromRgb fixes alpha at 255.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r,
                                                            NavigationViewModel.Instance.mixCircle.normally.g,
                                                            NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // The stored channels are rewritten only if R, G or B differs. Alpha is discarded,
                // and a null brush throws NullReferenceException.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B
                    )
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Of all six view models, only this colour setter also reasserts the mode
                    // after a change.
                    QueryLightMode();
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            set
            {
                // The flag is stored and newTaskID is bumped unconditionally, even when nothing
                // changed.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Despite its name, this method only assigns the normally mode to MC_Mode and reads
        /// nothing back.
        /// </summary>
        private void QueryLightMode()
        {
            NavigationViewModel.Instance.MC_Mode = (ushort)MC_MODE_CMD.NORMALLY;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. An unknown name raises ArgumentException, and a null parameter
            // raises ArgumentNullException.
            switch ((MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true))
            {
                case MC_NormallyPageCmd.OPEN:
                    // The page thread is set up only on the first OPEN; later opens reuse it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (ushort)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // If conn_index is -1, nothing is written and the write position stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The row gets constants in bytes 0 and 1, the mode in byte 3, the flag in byte 8
                // and the colour in bytes 9 to 11. Bytes 2 and 4 to 7 are left as they were, since
                // this mode has no speed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.NORMALLY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // The position wraps from 511 back to 0, so rows are reused in a 512-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

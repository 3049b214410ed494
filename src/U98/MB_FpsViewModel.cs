/*
 * Holds the settings of the FPS lighting page and queues them for the connected device. FpsSpeed,
 * FpsColor and IsCustomRGB read and write the fps entry of the shared
 * NavigationViewModel.Instance.mixButtom, so the values live there and not in this object, and
 * changes bump newTaskID. PageCmd_Execute with OPEN starts the page thread once, sets mre, selects
 * MB_MODE_CMD.FPS and enables the page, while CLOSE resets mre and disables it. PageThread_Proc
 * copies the current settings into the next slot of the device's send buffer.
 */
namespace RenraDex.Keyboard.U98
{
    using RenraDex.Helpers;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class MB_FpsViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first get. The setter can replace it, and a get after setting null
        /// builds a fresh one.
        /// </summary>
        private static MB_FpsViewModel instance;
        public static MB_FpsViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_FpsViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

	/// <summary>
	/// Stored as a ushort, so the cast wraps values above 65535 (70000 becomes 4464). newTaskID
	/// moves only when the stored value really changes.
	/// </summary>
	public int FpsSpeed
	    {
		get { return NavigationViewModel.Instance.mixButtom.fps.speed1; }
		set {
			if (NavigationViewModel.Instance.mixButtom.fps.speed1 != value) {
				NavigationViewModel.Instance.mixButtom.fps.speed1 = (ushort)value;
				newTaskID++;
			}
		}
	}
	public SolidColorBrush FpsColor
	    {
		get {
			// A new brush is built on every get from the three stored bytes, so changing a
			// returned brush does not change the settings.
			return new SolidColorBrush (Color.FromRgb (NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b));
		}
		set {
                // A colour set while the page is disabled (before OPEN or after CLOSE) is dropped.
                // An unchanged colour leaves newTaskID alone.
                if (this.IsEnabled)
                {
			if (NavigationViewModel.Instance.mixButtom.fps.r != value.Color.R || NavigationViewModel.Instance.mixButtom.fps.g != value.Color.G || NavigationViewModel.Instance.mixButtom.fps.b != value.Color.B) {
				NavigationViewModel.Instance.mixButtom.fps.r = value.Color.R;
				NavigationViewModel.Instance.mixButtom.fps.g = value.Color.G;
				NavigationViewModel.Instance.mixButtom.fps.b = value.Color.B;
				newTaskID++;
			}
                    }
            }
        }

	public byte IsCustomRGB
		{
		 get { return NavigationViewModel.Instance.mixButtom.fps.isCustomRGB; }
		 // Unlike the speed and colour setters, this bumps newTaskID even when the same value is
		 // written again.
		 set {
        		NavigationViewModel.Instance.mixButtom.fps.isCustomRGB = value;
			 newTaskID++;
        		 } 
	        }



        public override void LoadedCmd_Execute(object parameter)
        {
            // Runs PageCmd with the string that HiddenStrings.Get returns for 16800, so loading
            // goes through the same parsing as any other page command.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
	}

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter throws InvalidCastException, and a name
            // not in MB_FpsPageCmd makes Enum.Parse throw.
            MB_FpsPageCmd cmd = (MB_FpsPageCmd)Enum.Parse(typeof(MB_FpsPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_FpsPageCmd.OPEN:
                    {
                        // The thread is made only when tPage is still null, so reopening the page
                        // reuses the existing thread.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.FPS;
                        newTaskID++;
                        this.IsEnabled = true;
                    }
                    break;
                case MB_FpsPageCmd.CLOSE:
                    {
                        // The thread is left in place. Only mre and IsEnabled change, and the
                        // colour setter then ignores input.
                        mre.Reset();
                        this.IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }


        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no device is selected. Nothing is written then, and
            // writeAddr stays where it was.
            if (NavigationViewModel.Instance.conn_index != (-1))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 22;
                // Speed goes low byte first into bytes 4 and 5. For example, 300 (0x012C) gives
                // 44, then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.FpsSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.FpsSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // FpsColor is read once per channel, and each read builds a new brush from the
                // same shared bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.FpsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.FpsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.FpsColor.Color.B;
                // Advancing writeAddr and taking it modulo 512 makes the buffer a ring of 512
                // slots, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}

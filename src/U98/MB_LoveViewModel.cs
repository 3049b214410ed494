/*
 * Holds the settings of the Love lighting page and queues them for the connected device.
 * LoveSpeed, LoveColor and IsCustomRGB read and write the love entry of the shared mixButtom, and
 * edits to them bump newTaskID. An OPEN command starts the page thread once, sets mre, selects
 * MB_MODE_CMD.LOVE and enables the page, and CLOSE resets mre and disables it. PageThread_Proc
 * copies speed, flag and colour into the send buffer slot at writeAddr and advances it through a
 * ring of 512 slots.
 */
namespace RenraDex.Keyboard.U98
{
    using RenraDex.Helpers;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class MB_LoveViewModel : ViewModelBase
    {
        /// <summary>
        /// Built on the first get. The public setter lets other code replace the instance or reset
        /// it to null.
        /// </summary>
        private static MB_LoveViewModel instance;
        public static MB_LoveViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_LoveViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

	/// <summary>
	/// Narrowed to ushort on store, so values wrap past 65535. Writing the stored value again
	/// leaves newTaskID alone.
	/// </summary>
	public int LoveSpeed
	    {
		get { return NavigationViewModel.Instance.mixButtom.love.speed1; }
		set {
			if (NavigationViewModel.Instance.mixButtom.love.speed1 != value) {
				NavigationViewModel.Instance.mixButtom.love.speed1 = (ushort)value;
				newTaskID++;
			}
		}
	}
	public SolidColorBrush LoveColor
	    {
		get {
			// Every get builds a new brush from the stored r, g and b.
			return new SolidColorBrush (Color.FromRgb (NavigationViewModel.Instance.mixButtom.love.r, NavigationViewModel.Instance.mixButtom.love.g, NavigationViewModel.Instance.mixButtom.love.b));
		}
		set {
                // Colours set while the page is disabled are dropped. A difference in any single
                // channel stores all three and bumps newTaskID.
                if (this.IsEnabled)
                {
			if (NavigationViewModel.Instance.mixButtom.love.r != value.Color.R || NavigationViewModel.Instance.mixButtom.love.g != value.Color.G || NavigationViewModel.Instance.mixButtom.love.b != value.Color.B) {
				NavigationViewModel.Instance.mixButtom.love.r = value.Color.R;
				NavigationViewModel.Instance.mixButtom.love.g = value.Color.G;
				NavigationViewModel.Instance.mixButtom.love.b = value.Color.B;
				newTaskID++;
			}
                    }
            }
        }

	public byte IsCustomRGB
		{
		 get { return NavigationViewModel.Instance.mixButtom.love.isCustomRGB; }
		 // This setter bumps newTaskID even when the value has not changed.
		 set {
        		NavigationViewModel.Instance.mixButtom.love.isCustomRGB = value;
			 newTaskID++;
        		 } 
	        }



        public override void LoadedCmd_Execute(object parameter)
        {
            // Gives PageCmd the string that HiddenStrings.Get returns for 16800, so loading uses
            // the same command parsing.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
	}

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. A non-string parameter, or a name that is not an
            // MB_LovePageCmd member, throws.
            MB_LovePageCmd cmd = (MB_LovePageCmd)Enum.Parse(typeof(MB_LovePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_LovePageCmd.OPEN:
                    {
                        // tPage is checked so that only one page thread is ever created for this
                        // instance.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LOVE;
                        newTaskID++;
                        this.IsEnabled = true;
                    }
                    break;
                case MB_LovePageCmd.CLOSE:
                    {
                        // Only mre and IsEnabled change. The thread is kept and reused on the next
                        // OPEN.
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
            // The index -1 stands for no connected device. In that case nothing is queued and
            // writeAddr is not touched.
            if (NavigationViewModel.Instance.conn_index != (-1))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 20;
                // Low byte first: a speed of 600 (0x0258) gives byte 4 = 88 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.LoveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.LoveSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // LoveColor is read separately for each channel, and each read makes a new brush
                // from the same shared bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.LoveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.LoveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.LoveColor.Color.B;
                // Incrementing writeAddr and then taking it modulo 512 keeps it in 0..511, so it
                // wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

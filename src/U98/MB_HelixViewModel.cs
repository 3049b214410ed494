/*
 * Holds the settings of the Helix lighting page and queues them for the connected device.
 * HelixSpeed, HelixColor and IsCustomRGB are views onto the helix entry of the shared mixButtom,
 * and edits to them bump newTaskID. PageCmd_Execute handles OPEN, which starts the page thread
 * once, sets mre, selects MB_MODE_CMD.HELIX and enables the page, and CLOSE, which resets mre and
 * disables it. PageThread_Proc writes the current speed, flag and colour into the send buffer slot
 * at writeAddr and then moves writeAddr on.
 */
namespace RenraDex.Keyboard.U98
{
    using RenraDex.Helpers;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class MB_HelixViewModel : ViewModelBase
    {
        /// <summary>
        /// Made on the first get. The public setter lets other code swap or clear it.
        /// </summary>
        private static MB_HelixViewModel instance;
        public static MB_HelixViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_HelixViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

	/// <summary>
	/// Cast to ushort on store, so 65536 becomes 0. newTaskID is bumped only on a real change.
	/// </summary>
	public int HelixSpeed
	    {
		get { return NavigationViewModel.Instance.mixButtom.helix.speed1; }
		set {
			if (NavigationViewModel.Instance.mixButtom.helix.speed1 != value) {
				NavigationViewModel.Instance.mixButtom.helix.speed1 = (ushort)value;
				newTaskID++;
			}
		}
	}
	public SolidColorBrush HelixColor
	    {
		get {
			// Builds a fresh brush from the stored r, g and b on each get.
			return new SolidColorBrush (Color.FromRgb (NavigationViewModel.Instance.mixButtom.helix.r, NavigationViewModel.Instance.mixButtom.helix.g, NavigationViewModel.Instance.mixButtom.helix.b));
		}
		set {
                // Colours set while IsEnabled is false are discarded. A change in any one channel
                // is enough to store all three and bump newTaskID.
                if (this.IsEnabled)
                {
			if (NavigationViewModel.Instance.mixButtom.helix.r != value.Color.R || NavigationViewModel.Instance.mixButtom.helix.g != value.Color.G || NavigationViewModel.Instance.mixButtom.helix.b != value.Color.B) {
				NavigationViewModel.Instance.mixButtom.helix.r = value.Color.R;
				NavigationViewModel.Instance.mixButtom.helix.g = value.Color.G;
				NavigationViewModel.Instance.mixButtom.helix.b = value.Color.B;
				newTaskID++;
			}
                    }
            }
        }

	public byte IsCustomRGB
		{
		 get { return NavigationViewModel.Instance.mixButtom.helix.isCustomRGB; }
		 // Bumps newTaskID on every write, even when the value is unchanged.
		 set {
        		NavigationViewModel.Instance.mixButtom.helix.isCustomRGB = value;
			 newTaskID++;
        		 } 
	        }



        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends the string that HiddenStrings.Get returns for 16800 through PageCmd, so page
            // loading reuses the command parsing below.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
	}

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive. A parameter that is not a string, or that names no MB_HelixPageCmd
            // member, throws.
            MB_HelixPageCmd cmd = (MB_HelixPageCmd)Enum.Parse(typeof(MB_HelixPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_HelixPageCmd.OPEN:
                    {
                        // The thread is started only the first time, so repeated OPENs do not
                        // create more threads.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.HELIX;
                        newTaskID++;
                        this.IsEnabled = true;
                    }
                    break;
                case MB_HelixPageCmd.CLOSE:
                    {
                        // Only mre and IsEnabled are reset. The thread object is kept for the next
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
            // With no device index (-1), this pass writes nothing and leaves writeAddr unchanged.
            if (NavigationViewModel.Instance.conn_index != (-1))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 23;
                // Low byte first: a speed of 1000 (0x03E8) gives byte 4 = 232 and byte 5 = 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.HelixSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.HelixSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // HelixColor is read once per channel, and each read builds its own brush from the
                // same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.HelixColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.HelixColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.HelixColor.Color.B;
                // Taking writeAddr modulo 512 wraps it to 0 after slot 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}

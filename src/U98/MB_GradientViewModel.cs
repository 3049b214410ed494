/*
 * Holds the speed of the Gradient lighting page and queues it for the connected device.
 * GradientSpeed reads and writes the gradient entry of the shared mixButtom and bumps newTaskID
 * when it changes. OPEN starts the page thread once, sets mre, selects MB_MODE_CMD.GRADIENT and
 * enables the page, and CLOSE undoes mre and IsEnabled. Each PageThread_Proc run fills one slot of
 * the send buffer and advances its write index.
 */
namespace RenraDex.Keyboard.U98
{
    using RenraDex.Helpers;
    using System;
    using System.Windows;

    public class MB_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Built on the first get if nothing has been assigned. Assigning null makes the next get
        /// create a new instance.
        /// </summary>
        private static MB_GradientViewModel instance;
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_GradientViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

	/// <summary>
	/// The int is cast to ushort when stored, so it wraps past 65535. Writing the current value
	/// again does not bump newTaskID.
	/// </summary>
	public int GradientSpeed
	    {
		get { return NavigationViewModel.Instance.mixButtom.gradient.speed1; }
		set {
			if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value) {
				NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
				newTaskID++;
			}
		}
	}

        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes the string that HiddenStrings.Get gives for 16800 to PageCmd, which parses it
            // like any other page command.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
	}

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. A non-string parameter throws on the cast, and an unknown
            // name throws from Enum.Parse.
            MB_GradientPageCmd cmd = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_GradientPageCmd.OPEN:
                    {
                        // The thread is created only once, so later OPENs only set mre again.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                        newTaskID++;
                        this.IsEnabled = true;
                    }
                    break;
                case MB_GradientPageCmd.CLOSE:
                    {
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
            // The slot is filled only while a device index is set. With -1 nothing is queued.
            if (NavigationViewModel.Instance.conn_index != (-1))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is this page's constant 4, as on the other pages, not the shared
                // mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;
                // Speed is split low byte first, so 513 (0x0201) gives byte 4 = 1 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.GradientSpeed >> 8);
                // Wrapping modulo 512 keeps writeAddr inside the 512 slots: 511 steps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}

/*
 * Holds the settings of the Ladder lighting page, including a direction, and queues them for the
 * connected device. LadderSpeed, LadderColor, IsCustomRGB and Dir read and write the ladder entry
 * of the shared mixButtom, and edits bump newTaskID. PageCmd_Execute on OPEN starts the page
 * thread once, sets mre, selects MB_MODE_CMD.LADDER and enables the page, while CLOSE resets mre
 * and disables it. PageThread_Proc fills the send buffer slot at writeAddr, placing Dir in byte 3,
 * which the Fps, Helix and Love pages leave unwritten, and then advances the index modulo 512.
 */
namespace RenraDex.Keyboard.U98
{
    using RenraDex.Helpers;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class MB_LadderViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first get. The setter can replace or clear it, and a cleared
        /// instance is rebuilt on the next get.
        /// </summary>
        private static MB_LadderViewModel instance;
        public static MB_LadderViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_LadderViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

	/// <summary>
	/// The value is narrowed to ushort, so 70000 is stored as 4464. An identical value does not
	/// bump newTaskID.
	/// </summary>
	public int LadderSpeed
	    {
		get { return NavigationViewModel.Instance.mixButtom.ladder.speed1; }
		set {
			if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value) {
				NavigationViewModel.Instance.mixButtom.ladder.speed1 = (ushort)value;
				newTaskID++;
			}
		}
	}
	public SolidColorBrush LadderColor
	    {
		get {
			// Returns a new brush on every get, built from the three stored bytes.
			return new SolidColorBrush (Color.FromRgb (NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b));
		}
		set {
                // The colour is accepted only while the page is enabled, between OPEN and CLOSE.
                // When it is accepted, all three channels are stored if any one of them differs.
                if (this.IsEnabled)
                {
			if (NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R || NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G || NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B) {
				NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R;
				NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G;
				NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B;
				newTaskID++;
			}
                    }
            }
        }

	public byte IsCustomRGB
		{
		 get { return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB; }
		 // Always bumps newTaskID, with no check for an unchanged value.
		 set {
        		NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
			 newTaskID++;
        		 } 
	        }
	public byte Dir
		{
		 get { return NavigationViewModel.Instance.mixButtom.ladder.dir; }
		 // Like IsCustomRGB, this bumps newTaskID on every write, and the byte goes unchanged into
		 // byte 3 of each queued slot.
		 set {
        		NavigationViewModel.Instance.mixButtom.ladder.dir = value;
			 newTaskID++;
        		 } 
	        }



        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes the string that HiddenStrings.Get gives for 16800 through PageCmd, the same
            // path the page's own commands take.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
	}

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter fails the cast, and a name outside
            // MB_LadderPageCmd throws from Enum.Parse.
            MB_LadderPageCmd cmd = (MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_LadderPageCmd.OPEN:
                    {
                        // The page thread is created only once, on the first OPEN.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;
                        newTaskID++;
                        this.IsEnabled = true;
                    }
                    break;
                case MB_LadderPageCmd.CLOSE:
                    {
                        // The thread object stays. Only mre is reset and the page disabled, which
                        // makes the colour setter ignore input.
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
            // When conn_index is -1 no slot is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != (-1))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = this.Dir;
                // Speed is stored low byte first: 258 (0x0102) gives byte 4 = 2 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.LadderSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.LadderSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // LadderColor is fetched once per channel, so three brushes are built from the
                // same shared bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.LadderColor.Color.B;
                // Wrapping at 512 turns the buffer into a ring, with slot 0 following slot 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}

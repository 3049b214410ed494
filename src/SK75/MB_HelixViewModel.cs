/*
 * Edits the helix speed, color and custom-color flag, all stored in the shared
 * NavigationViewModel.Instance.mixButtom.helix record, and queues them as one record in the active
 * connection's send buffer. OPEN starts the page thread once, sets mre, writes 0x17 to MB_Mode and
 * enables the page, so color edits are accepted; CLOSE resets mre and disables it. PageThread_Proc
 * reads the current values through the properties when it builds each record. Every speed, color
 * or flag setter bumps newTaskID whenever it stores a value.
 */
namespace RenraDex.Keyboard.SK75
{
    using Helpers;
    using System;
    using System.Windows.Media;

    public class MB_HelixViewModel : Helpers.ViewModelBase
    {
        private static MB_HelixViewModel instance;

        /// <summary>
        /// Created lazily on the first get, without locking. Assigning null makes the next get
        /// build a new instance.
        /// </summary>
        public static MB_HelixViewModel Instance
        {
            get
            {
                if (MB_HelixViewModel.instance == null)
                {
                    MB_HelixViewModel.instance = new MB_HelixViewModel();
                }
                return MB_HelixViewModel.instance;
            }
            set
            {
                MB_HelixViewModel.instance = value;
            }
        }

        public int HelixSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.helix.speed1;
            }
            set
            {
                // The check compares as int before the ushort cast, so an unchanged speed does not
                // bump newTaskID. A stored value keeps only its low 16 bits; for example, 65540
                // becomes 4.
                if (NavigationViewModel.Instance.mixButtom.helix.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.helix.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush HelixColor
        {
            get
            {
                // Builds a new brush from the three stored bytes on each read. Changing the
                // returned brush does not change the stored color.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.helix.r, NavigationViewModel.Instance.mixButtom.helix.g, NavigationViewModel.Instance.mixButtom.helix.b));
            }
            set
            {
                // A color is taken only while IsEnabled is true and at least one channel differs.
                // IsEnabled is checked first, so a null brush throws only while the page is open.
                if (base.IsEnabled && (((NavigationViewModel.Instance.mixButtom.helix.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.helix.g != value.Color.G)) || (NavigationViewModel.Instance.mixButtom.helix.b != value.Color.B)))
                {
                    NavigationViewModel.Instance.mixButtom.helix.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.helix.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.helix.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.helix.isCustomRGB;
            }
            set
            {
                // Unlike speed and color, the flag is stored and newTaskID is bumped even when the
                // value is unchanged.
                NavigationViewModel.Instance.mixButtom.helix.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. An unknown name throws ArgumentException, a non-string
            // parameter throws InvalidCastException, and a parsed value that is neither OPEN nor
            // CLOSE falls through with no effect.
            switch ((MB_HelixPageCmd)Enum.Parse(typeof(MB_HelixPageCmd), (string)parameter, true))
            {
                case MB_HelixPageCmd.OPEN:
                    // The thread is set up only while tPage is null, so reopening reuses it.
                    if (base.tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    base.mre.Set();
                    // This is the same literal, 0x17, that PageThread_Proc writes into byte 2 of
                    // each record.
                    NavigationViewModel.Instance.MB_Mode = 0x17;
                    newTaskID++;
                    base.IsEnabled = true;
                    return;

                case MB_HelixPageCmd.CLOSE:
                    base.mre.Reset();
                    base.IsEnabled = false;
                    return;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written. Any other value is used directly as the
            // fastConnList index.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x17;
                // The speed is split low byte first: 300 (0x012C) gives byte 4 = 0x2C and byte 5 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.HelixSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.HelixSpeed >> 8);
                // Byte 8 holds the flag, and bytes 9 to 11 hold R, G and B. Each of those three
                // comes from a fresh brush built by HelixColor.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.HelixColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.HelixColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.HelixColor.Color.B;
                // The slot is filled before writeAddr moves. The modulo wraps writeAddr at 0x200,
                // so after slot 511 the next record goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }
        }
    }
}

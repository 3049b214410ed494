/*
 * Edits the moba speed, color and custom-color flag, all kept in the shared
 * NavigationViewModel.Instance.mixButtom.moba record, and queues them as one record in the active
 * connection's send buffer. OPEN starts the page thread once, sets mre, writes 0x15 to MB_Mode,
 * bumps newTaskID and enables the page so color changes are accepted. CLOSE resets mre and
 * disables it again. PageThread_Proc reads every value through the properties at send time, and
 * each setter that stores a value also bumps newTaskID.
 */
namespace RenraDex.Keyboard.SK75
{
    using Helpers;
    using System;
    using System.Windows.Media;

    public class MB_MobaViewModel : Helpers.ViewModelBase
    {
        private static MB_MobaViewModel instance;

        /// <summary>
        /// Made on the first get without locking. Assigning replaces the instance, and assigning
        /// null means the next get builds a new one.
        /// </summary>
        public static MB_MobaViewModel Instance
        {
            get
            {
                if (MB_MobaViewModel.instance == null)
                {
                    MB_MobaViewModel.instance = new MB_MobaViewModel();
                }
                return MB_MobaViewModel.instance;
            }
            set
            {
                MB_MobaViewModel.instance = value;
            }
        }

        public int MobaSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.moba.speed1;
            }
            set
            {
                // Because the comparison is done as int, an unchanged speed leaves newTaskID
                // alone. A change is cast to ushort, keeping the low 16 bits, so 65536 is stored
                // as 0.
                if (NavigationViewModel.Instance.mixButtom.moba.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.moba.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush MobaColor
        {
            get
            {
                // Each get returns a new brush built from the stored channels. Editing it does not
                // alter the stored color.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.moba.r, NavigationViewModel.Instance.mixButtom.moba.g, NavigationViewModel.Instance.mixButtom.moba.b));
            }
            set
            {
                // Input is dropped while IsEnabled is false or when all three channels already
                // match. IsEnabled is tested first, so a null brush throws only while the page is
                // open.
                if (base.IsEnabled && (((NavigationViewModel.Instance.mixButtom.moba.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.moba.g != value.Color.G)) || (NavigationViewModel.Instance.mixButtom.moba.b != value.Color.B)))
                {
                    NavigationViewModel.Instance.mixButtom.moba.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.moba.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.moba.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.moba.isCustomRGB;
            }
            set
            {
                // Stores the flag and bumps newTaskID on every assignment, with no check for an
                // unchanged value.
                NavigationViewModel.Instance.mixButtom.moba.isCustomRGB = value;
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
            // The parse ignores case. A name not in MB_MobaPageCmd throws ArgumentException, and a
            // non-string parameter throws InvalidCastException at the cast.
            switch ((MB_MobaPageCmd)Enum.Parse(typeof(MB_MobaPageCmd), (string)parameter, true))
            {
                case MB_MobaPageCmd.OPEN:
                    // PageThreadInit(30) is skipped once tPage is set, so reopening only sets mre.
                    if (base.tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    base.mre.Set();
                    // This is the same literal, 0x15, that PageThread_Proc writes to byte 2.
                    NavigationViewModel.Instance.MB_Mode = 0x15;
                    newTaskID++;
                    base.IsEnabled = true;
                    return;

                case MB_MobaPageCmd.CLOSE:
                    base.mre.Reset();
                    base.IsEnabled = false;
                    return;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, no record is written. Any other value indexes fastConnList as
            // is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x15;
                // The speed is split low byte first: 258 (0x0102) gives byte 4 = 0x02 and byte 5 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.MobaSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.MobaSpeed >> 8);
                // Byte 8 gets the flag, and bytes 9 to 11 get R, G and B, each from a fresh
                // MobaColor brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.MobaColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.MobaColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.MobaColor.Color.B;
                // writeAddr advances only after the slot is written. The modulo by 0x200 wraps it
                // from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }
        }
    }
}

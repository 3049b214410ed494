/*
 * Holds the Moba lighting settings and turns them into HID report rows. Speed, color and the
 * custom-RGB flag keep no state of their own: each reads and writes
 * NavigationViewModel.Instance.mixButtom.moba, so other code using that object sees the same
 * values. OPEN starts the page thread once, sets mre and enables the page, and CLOSE resets mre
 * and disables it. PageThread_Proc copies the current values into the row at writeAddr of the
 * selected connection's send buffer, then advances writeAddr.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_MobaViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first get and reused afterwards. Assigning null through the setter
        /// makes the next get build a fresh instance.
        /// </summary>
        public static MB_MobaViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_MobaViewModel();
                return _Instance; }
            set { _Instance = value; }
        }
        private static MB_MobaViewModel _Instance = null;

        public int MobaSpeed
        {
            get { return (int)(NavigationViewModel.Instance.mixButtom.moba.speed1); }
            // The int is cast to UInt16 when stored, so out-of-range input wraps: 70000 is stored
            // as 4464. newTaskID is bumped only when value differs from the stored speed1.
            set { if (NavigationViewModel.Instance.mixButtom.moba.speed1 != value) { NavigationViewModel.Instance.mixButtom.moba.speed1=(UInt16)value; newTaskID++; } }
        }

        public SolidColorBrush MobaColor
        {
            get
            {
                var colorBrush = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.moba.r,
                    NavigationViewModel.Instance.mixButtom.moba.g, NavigationViewModel.Instance.mixButtom.moba.b));
                return colorBrush;
            }
            set
            {
                // While IsEnabled is false, incoming colors are dropped and the stored moba color
                // stays as it was.
                if (!IsEnabled) return;
                // Only R, G and B are compared and stored. The alpha of the incoming color is
                // ignored, and an unchanged color leaves newTaskID alone.
                if (NavigationViewModel.Instance.mixButtom.moba.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.moba.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.moba.b != value.Color.B)
                {
                    {
                        NavigationViewModel.Instance.mixButtom.moba.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.moba.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.moba.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.moba.isCustomRGB; }
            set { NavigationViewModel.Instance.mixButtom.moba.isCustomRGB = value; newTaskID++; }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MB_MobaPageCmd member, in any letter case.
            // A non-string or an unknown name makes Enum.Parse throw.
            switch ((MB_MobaPageCmd)Enum.Parse(typeof(MB_MobaPageCmd), parameter as string, ignoreCase: true))
            {
                case MB_MobaPageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN; later OPENs just set
                        // mre again.
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();

                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.MOBA; newTaskID++;
                        IsEnabled = true;
                    }
                    break;

                case MB_MobaPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Every column is indexed by the current writeAddr, so all bytes must be written
                // before it is advanced below. Columns 3, 6 and 7 are left as that row held them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x15;

                // The speed goes out low byte first: a speed of 300 (0x012C) puts 0x2C in column 4
                // and 0x01 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)MobaSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(MobaSpeed>>8);

                // Column 8 carries the custom-RGB flag and columns 9 to 11 the color, each byte
                // read through a newly built MobaColor brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MobaColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = MobaColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = MobaColor.Color.B;

                // The row index steps forward and wraps at 512, so after row 511 the next report
                // goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

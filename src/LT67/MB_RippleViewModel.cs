/*
 * Holds the Ripple lighting speed, custom-RGB flag and color, stored in
 * NavigationViewModel.Instance.mixButtom.ripple, and turns them into HID report rows. The
 * properties read and write that shared object directly and bump newTaskID on change. OPEN creates
 * the page thread once, sets mre, records RIPPLE in MB_Mode and enables the page; CLOSE resets mre
 * and disables it. PageThread_Proc fills one row of the selected connection's send buffer, then
 * advances writeAddr.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_RippleViewModel : ViewModelBase
    {
        public static MB_RippleViewModel Instance
        {
            // Built on first access and returned on every later get.
            get { if (_Instance == null) _Instance = new MB_RippleViewModel();
                return _Instance; }
            set { _Instance = value; }
        }
        private static MB_RippleViewModel _Instance = null;

        public int RippleSpeed
        {
            get { return (int)(NavigationViewModel.Instance.mixButtom.ripple.speed1); }
            // A value of 66000 is stored as 464 after the UInt16 cast. The check compares the int
            // against speed1, so only a differing value bumps newTaskID.
            set { if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value) { NavigationViewModel.Instance.mixButtom.ripple.speed1 = (UInt16)value; newTaskID++; } }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB; }
            // Bumps newTaskID on every assignment, even when the same flag is written again.
            set { NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value; newTaskID++; }
        }
        public SolidColorBrush RippleColor
        {
            get
            {
                var colorBrush = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ripple.r,
                    NavigationViewModel.Instance.mixButtom.ripple.g, NavigationViewModel.Instance.mixButtom.ripple.b));
                return colorBrush;
            }
            set
            {
                // Colors assigned while IsEnabled is false are discarded.
                if (!IsEnabled) return;
                // Compares and stores R, G and B only. Alpha is dropped, and an equal color does
                // nothing.
                if (NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B)
                {
                    {
                        NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

       
        public override void LoadedCmd_Execute(object parameter)
        {
            // When the page loads, it passes OPEN through PageCmd.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string must name an MB_RipplePageCmd member in any case. Anything else makes
            // Enum.Parse throw.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), parameter as string, ignoreCase: true))
            {
                case MB_RipplePageCmd.OPEN:
                    {
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();

                        // MB_Mode gets RIPPLE here, while column 2 of the report is taken from
                        // mixButtom.mode instead.
                        NavigationViewModel.Instance.MB_Mode =(int)MB_MODE_CMD.RIPPLE; newTaskID++;
                        IsEnabled = true;
                    }
                    break;

                case MB_RipplePageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, nothing is written and writeAddr is unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Column 2 is copied from mixButtom.mode as it stands at send time, rather than
                // from a constant or MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                // The low byte goes first: speed 258 (0x0102) writes 0x02 to column 4 and 0x01 to
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(RippleSpeed>>8);

                // Each of the three reads builds a new RippleColor brush from ripple.r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RippleColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RippleColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RippleColor.Color.B;

                // Column 8 is written after the color. The order of these writes does not matter
                // as long as all of them come before the writeAddr increment, since each uses the
                // current writeAddr.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // The ring index runs 0 to 511: incrementing 511 gives 512, and the modulo returns
                // it to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

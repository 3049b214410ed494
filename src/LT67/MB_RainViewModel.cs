/*
 * Holds the Rain lighting speed, color and custom-RGB flag, stored in
 * NavigationViewModel.Instance.mixButtom.rain, and packs them into HID report rows. Color changes
 * are accepted only while the page is open, because IsEnabled is set true by OPEN and false by
 * CLOSE. Each pass of PageThread_Proc fills the row at writeAddr of the selected connection's send
 * buffer with fixed header bytes, the speed, the flag and the color. It then steps writeAddr
 * through a ring of 512 rows.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_RainViewModel : ViewModelBase
    {
        public static MB_RainViewModel Instance
        {
            // Lazily created; the same instance is returned until something assigns a different
            // one through the setter.
            get { if (_Instance == null) _Instance = new MB_RainViewModel();
                return _Instance; }
            set { _Instance = value; }
        }
        private static MB_RainViewModel _Instance = null;

        public int RainSpeed
        {
            get { return (int)(NavigationViewModel.Instance.mixButtom.rain.speed1); }
            // Stored as UInt16, so values wrap modulo 65536: -1 becomes 65535 and reads back as
            // 65535. newTaskID moves only when the value differs from speed1.
            set { if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value) { NavigationViewModel.Instance.mixButtom.rain.speed1 = (UInt16)value; newTaskID++; } }
        }

        public SolidColorBrush RainColor
        {
            get
            {
                var colorBrush = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r,
                    NavigationViewModel.Instance.mixButtom.rain.g, NavigationViewModel.Instance.mixButtom.rain.b));
                return colorBrush;
            }
            set
            {
                // Assignments are ignored while IsEnabled is false, leaving rain.r, g and b
                // untouched.
                if (!IsEnabled) return;
                // Alpha is not compared or stored. Assigning the same RGB with any alpha changes
                // nothing and leaves newTaskID as it was.
                if (NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B)
                {
                    {
                        NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB; }
            set { NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value; newTaskID++; }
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
            // Case is ignored, so "open" selects OPEN. A parameter that is not a string reaches
            // Enum.Parse as null and throws.
            switch ((MB_RainPageCmd)Enum.Parse(typeof(MB_RainPageCmd), parameter as string, ignoreCase: true))
            {
                case MB_RainPageCmd.OPEN:
                    {
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();

                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RAIN; newTaskID++;
                        IsEnabled = true;
                    }
                    break;

                case MB_RainPageCmd.CLOSE:
                    {
                        // CLOSE only resets mre and clears IsEnabled. The thread created by OPEN
                        // is kept, and a later OPEN reuses it.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, this pass writes nothing and writeAddr is unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Columns 0 to 2 are constants here. Unlike the Normally page, column 2 does not
                // read MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0C;

                // The low byte goes first, then the high byte: a speed of 1000 (0x03E8) writes
                // 0xE8 to column 4 and 0x03 to column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)RainSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(RainSpeed>>8);

                // Columns 3, 6 and 7 are not written, so they keep what that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RainColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RainColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RainColor.Color.B;

                // This must come last: every column above is indexed by the current writeAddr, and
                // the wrap keeps it within 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

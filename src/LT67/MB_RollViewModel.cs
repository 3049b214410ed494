/*
 * Holds the Roll lighting speed, color, direction and custom-RGB flag, stored in
 * NavigationViewModel.Instance.mixButtom.roll, and packs them into HID report rows. The properties
 * have no fields of their own, so reads reflect the shared object. OPEN creates the page thread on
 * first use, sets mre, records ROLL in MB_Mode and sets IsEnabled. CLOSE resets mre and clears
 * IsEnabled, which also makes the color setter ignore input. PageThread_Proc writes one row per
 * pass and is the only page here that fills column 3.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_RollViewModel : ViewModelBase
    {
        public static MB_RollViewModel Instance
        {
            // Built lazily on the first get; the setter can swap in another instance.
            get { if (_Instance == null) _Instance = new MB_RollViewModel();
                return _Instance; }
            set { _Instance = value; }
        }
        private static MB_RollViewModel _Instance = null;

        public int RollSpeed
        {
            get { return (int)(NavigationViewModel.Instance.mixButtom.roll.speed1); }
            // Negative input wraps on the UInt16 cast, so -2 is stored as 65534. newTaskID is
            // bumped only when value differs from speed1.
            set { if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value) { NavigationViewModel.Instance.mixButtom.roll.speed1 = (UInt16)value; newTaskID++; } }
        }
        public SolidColorBrush RollColor
        {
            get
            {
                var colorBrush = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.roll.r,
                    NavigationViewModel.Instance.mixButtom.roll.g, NavigationViewModel.Instance.mixButtom.roll.b));
                return colorBrush;
            }
            set
            {
                // While IsEnabled is false, assigned colors are ignored.
                if (!IsEnabled) return;
                // Only R, G and B are compared and stored. Alpha is dropped, and an unchanged
                // color leaves newTaskID alone.
                if (NavigationViewModel.Instance.mixButtom.roll.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.roll.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.roll.b != value.Color.B)
                {
                    {
                        NavigationViewModel.Instance.mixButtom.roll.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.roll.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.roll.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.dir; }
            // Dir is a raw byte sent unchanged in column 3. Any value from 0 to 255 is accepted,
            // and newTaskID is bumped on each assignment.
            set { NavigationViewModel.Instance.mixButtom.roll.dir = value; newTaskID++; }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.isCustomRGB; }
            // Also bumps newTaskID on every assignment, changed or not.
            set { NavigationViewModel.Instance.mixButtom.roll.isCustomRGB = value; newTaskID++; }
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
            // The parameter must be a string naming an MB_RollPageCmd member, in any case.
            // Otherwise Enum.Parse throws.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), parameter as string, ignoreCase: true))
            {
                case MB_RollPageCmd.OPEN:
                    {
                        // Only the first OPEN creates tPage; each OPEN sets mre.
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();

                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL; newTaskID++;
                        IsEnabled = true;
                    }
                    break;

                case MB_RollPageCmd.CLOSE:
                    {
                        // CLOSE leaves tPage in place and changes only mre and IsEnabled, so
                        // reopening goes through the same thread.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, nothing is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Column 2 is copied from mixButtom.mode at send time, not from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;

                // The low byte goes first: speed 513 (0x0201) writes 0x01 to column 4 and 0x02 to
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(RollSpeed>>8);

                // Columns 6 and 7 are not written. R, G and B each come from a newly built
                // RollColor brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RollColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RollColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RollColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // The increment must follow all column writes, since they index by writeAddr. The
                // modulo turns 512 back into row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Roll-effect settings page with a speed, a direction, a colour and a custom-RGB flag, all stored
 * in NavigationViewModel.Instance.mixButtom.roll. Each accepted edit increments newTaskID. Of the
 * pages in this document, it is the only one that also sends a direction, in byte 3 of its row.
 * Opening through PageCmd_Execute creates the page thread on first use, signals mre and enables
 * colour edits, and closing resets mre and disables them. PageThread_Proc copies the current
 * values into the connected device's sendBuf ring at writeAddr and advances it modulo 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_RollViewModel : ViewModelBase
    {
        private static MB_RollViewModel _Instance;
        public static MB_RollViewModel Instance
        {
            // The first get constructs the instance, and set overwrites it.
            get { return _Instance ?? (_Instance = new MB_RollViewModel()); }
            set { _Instance = value; }
        }

      

        public int RollSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.speed1; }
            set
            {
                // The store is skipped when the value is unchanged. An int outside the ushort
                // range never compares equal, so it is always treated as new.
                if (NavigationViewModel.Instance.mixButtom.roll.speed1!=value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public Byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.dir; }
            set
            {
                // Any byte is accepted and counted, even the current value, and no range is
                // checked.
                NavigationViewModel.Instance.mixButtom.roll.dir = value;
                newTaskID++;
                
            }
        }

        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.isCustomRGB; }
            // Same rule as Dir: every set counts as a change.
            set { NavigationViewModel.Instance.mixButtom.roll.isCustomRGB = value; newTaskID++; }
        }



        public SolidColorBrush RollColor
        {
            // Each read returns a fresh opaque brush built from the roll channels.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.roll.r, NavigationViewModel.Instance.mixButtom.roll.g, NavigationViewModel.Instance.mixButtom.roll.b)); }
            set
            {
                // While the page is closed, colour sets are ignored. Alpha never affects the
                // comparison.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.roll.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.roll.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.roll.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.roll.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.roll.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.roll.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // On load, PageCmd runs with a string-table entry that must parse as an
            // MB_RollPageCmd.
            PageCmd.Execute(StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Unknown names throw ArgumentException and non-strings throw InvalidCastException.
            // Case does not matter.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    // The tPage check stops a second thread from being created on a repeated OPEN.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    // OPEN sets MB_Mode to 7, and the page thread always sends 7 in byte 2.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    // The settings stay in mixButtom.roll after CLOSE.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }

        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, the call writes nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The 8 and 5 in bytes 0 and 1 match the other effect pages, and byte 2 is 7 for
                // roll.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 7;
                // The direction is sent as the raw stored byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed 513 is written as 1 in byte 4 and 2 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(RollSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RollColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RollColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RollColor.Color.B;
                // Byte 8 is written last but lands in its own slot. Bytes 6 and 7 are not written
                // here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // writeAddr moves on only once the row is complete, and 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

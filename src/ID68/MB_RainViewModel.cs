/*
 * Manages the rain lighting effect: a speed, a colour and a custom-RGB flag. All three are kept in
 * NavigationViewModel.Instance.mixButtom.rain rather than in this class, and setters that accept a
 * change increment newTaskID. On OPEN, PageCmd_Execute starts the page thread the first time,
 * signals mre, records the mode and enables colour edits. On CLOSE it undoes the signal and the
 * enable. PageThread_Proc then turns the stored values into indices 0 to 11 of one row in the
 * connected device's sendBuf.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_RainViewModel : ViewModelBase
    {
        private static MB_RainViewModel _Instance;
        /// <summary>
        /// The instance is created lazily. The setter swaps in another instance that all later
        /// Instance reads return.
        /// </summary>
        public static MB_RainViewModel Instance
        {
            get { return _Instance ?? (_Instance = new MB_RainViewModel()); }
            set { _Instance = value; }
        }

        public int RainSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.rain.speed1; }
            set
            {
                // The value is compared as an int before the ushort cast. A value outside 0..65535
                // never equals the stored field, so setting it again always counts as new.
                if (NavigationViewModel.Instance.mixButtom.rain.speed1!=value)
                {
                    NavigationViewModel.Instance.mixButtom.rain.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush RainColor
        {
            // Alpha is always 255 in the returned brush, whatever was set.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r, NavigationViewModel.Instance.mixButtom.rain.g, NavigationViewModel.Instance.mixButtom.rain.b)); }
            set
            {
                // Sets are ignored unless the page is open, and a set with the same R, G and B is
                // not counted.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB; }
            // There is no equality check here, so each set increments newTaskID.
            set { NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value; newTaskID++; }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading routes a string-table entry through PageCmd, so that entry must name an
            // MB_RainPageCmd value.
            PageCmd.Execute(StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. Anything other than a string holding a known name throws
            // before the switch.
            switch ((MB_RainPageCmd)Enum.Parse(typeof(MB_RainPageCmd), (string)parameter, true))
            {
                case MB_RainPageCmd.OPEN:
                    // The thread is made only once, with 30 passed to PageThreadInit, and mre is
                    // set after it exists.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RAIN;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RainPageCmd.CLOSE:
                    // Closing keeps MB_Mode and the rain settings, so reopening sends the same
                    // values again.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
         }

        public override void PageThread_Proc()
        {
            // No row is written and writeAddr does not move while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 is 12 for rain. Bytes 0 and 1 get the same 8 and 5 as the other effect
                // pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 12;
                // Speed is split low byte then high byte, so 1000 becomes 232 in byte 4 and 3 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)RainSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(RainSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RainColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RainColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RainColor.Color.B;
                // Incrementing and then taking the modulo keeps writeAddr within 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

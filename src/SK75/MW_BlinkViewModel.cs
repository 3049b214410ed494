/*
 * Holds the mix-wheel light mode numbered 6 (speed, RGB colour, custom-colour flag) in
 * NavigationViewModel.Instance.mixWheel.blink and increments newTaskID whenever a setting changes.
 * OPEN creates the page thread with PageThreadInit(30) if none exists, calls mre.Set, selects mode
 * 6 and enables the page, and CLOSE calls mre.Reset and disables it. PageThread_Proc copies the
 * stored values into the row at writeAddr in the connected device's send buffer and then moves
 * writeAddr on, wrapping after 512 rows.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.SK75
{
    public class MW_BlinkViewModel : ViewModelBase
    {
        static private MW_BlinkViewModel _Instance;
        /// <summary>
        /// Built lazily on the first read and replaceable through the setter. All state lives in
        /// the shared mixWheel store, not in the instance.
        /// </summary>
        static public MW_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MW_BlinkViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// speed1 is exposed as an int. Writes are cast to byte, so values above 255 wrap (300
        /// becomes 44), and newTaskID is bumped only when the new value differs.
        /// </summary>
        public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.blink.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.blink.speed1 = (byte)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every read returns a new opaque brush built from the stored channels. The setter looks
        /// only at R, G and B, so alpha is dropped and an alpha-only change bumps nothing.
        /// </summary>
        public System.Windows.Media.SolidColorBrush BlinkColor
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixWheel.blink.r,
                    NavigationViewModel.Instance.mixWheel.blink.g,
                    NavigationViewModel.Instance.mixWheel.blink.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.blink.r != value.Color.R ||
                    NavigationViewModel.Instance.mixWheel.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixWheel.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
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
            MW_BlinkPageCmd cmd = (MW_BlinkPageCmd)Enum.Parse(typeof(MW_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MW_BlinkPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so reopening the page only
                    // calls mre.Set on the existing thread.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // Mode 6 matches the value PageThread_Proc puts in column 3. Selecting it also
                    // bumps newTaskID.
                    NavigationViewModel.Instance.MW_Light_Mode = 6;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MW_BlinkPageCmd.CLOSE:

                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Goes to column 8 of each row. Its setter bumps newTaskID on every assignment, including
        /// the same value.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.blink.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixWheel.blink.isCustomRGB = value;
                newTaskID++;
            }
        }


        public override void PageThread_Proc()
        {
            // Writes nothing when conn_index is -1. Otherwise it uses the selected fastConnList
            // entry's hidDev buffer.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;
                
                // Column 3 is mode 6, and columns 4 and 5 take the speed low byte first, so a
                // speed of 120 gives 120 and 0. Columns 2, 6 and 7 are left as the row had them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);

                // Column 8 takes the flag and columns 9 to 11 take the colour. Each BlinkColor
                // read creates a new brush from the store.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

                // The index goes up by one and is then taken mod 512, so 511 wraps to 0 and the
                // oldest row is written next.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

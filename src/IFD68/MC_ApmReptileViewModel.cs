/*
 * Exposes the speed, the colour and the custom-colour flag of the mixCircle apm_reptile effect,
 * and packs them into a row of the connected device's send buffer. All three values live in
 * NavigationViewModel.Instance.mixCircle.apm_reptile. The properties here only convert between
 * that store and UI types, and they bump newTaskID when a value is changed. OPEN starts the page
 * thread once, sets mre and selects MC_Mode 0x09. PageThread_Proc writes 0x09 in byte 3, then the
 * speed, the flag and the RGB bytes. CLOSE resets mre and clears IsEnabled.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.IFD68
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first access; the setter can replace it.
        /// </summary>
        private static MC_ApmReptileViewModel _instance;

        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmReptileViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Backed by apm_reptile.speed1. The setter casts to UInt16, so 65536 is stored as 0 and -1
        /// as 65535. newTaskID only changes when the stored value differs from the value passed in.
        /// </summary>
        public int ApmReptileSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter builds a new opaque brush from the stored r, g and b on each call. The setter
        /// compares all three channels and, if any of them differs, writes all three and bumps
        /// newTaskID once. The alpha of the incoming brush is not stored, and a null brush throws
        /// NullReferenceException.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike the speed and the colour, this setter bumps newTaskID on every assignment, even
        /// when the value is the same. The byte is copied as-is into byte 8 of the row.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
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
            // The parse ignores case. A name that is not in the enum throws ArgumentException.
            MC_ApmReptilePageCmd e = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);

            switch (e)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so reopening the page does
                    // not start a second thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // 0x09 is the same value that PageThread_Proc places in byte 3.
                    NavigationViewModel.Instance.MC_Mode = 0x09;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No row is written while conn_index is -1, which means no device is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0, 1 and 3 are 0x08, 0x0b and 0x09. Bytes 4 and 5 hold the
                // speed low byte first, so 1000 (0x03E8) gives 0xE8, 0x03. Byte 8 is IsCustomRGB,
                // and bytes 9 to 11 are R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // Only For This HidDevice
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x09;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel reads ApmReptileColor again, so each of these three lines builds
                // its own brush from the stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                // Advances to the next of the 512 rows, and the modulo wraps 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; // Only For This HidDevice
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512; // Only For This HidDevice
            }
        }
    }
}

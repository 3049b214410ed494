/*
 * Holds the rain effect's speed, colour and custom-RGB flag and turns them into fixed-layout
 * records for the active connection. Every property maps onto
 * NavigationViewModel.Instance.mixButtom.rain and bumps newTaskID when it changes. OPEN starts the
 * page thread the first time, sets mre, makes RAIN the current MB_Mode and enables colour edits,
 * and CLOSE resets mre and disables them. PageThread_Proc fills bytes 0 to 2, the speed and the
 * colour into the current send slot and moves to the next slot.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix96
{
    public class MB_RainViewModel : Helpers.ViewModelBase
    {
        private static MB_RainViewModel _Instance;
        /// <summary>
        /// Shared instance, created on first read; setting it to null causes a fresh one to be
        /// built later.
        /// </summary>
        public static MB_RainViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_RainViewModel(); return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>
        /// The int is narrowed to ushort on store: 65536 is stored as 0 and -1 as 65535; an equal
        /// value does not bump newTaskID.
        /// </summary>
        public int RainSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.rain.speed1; }
            set { if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value) { NavigationViewModel.Instance.mixButtom.rain.speed1 = (ushort)value; newTaskID++; } }
        }

        public SolidColorBrush RainColor
        {
            // A new brush is built from the stored r, g, b on each read.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r, NavigationViewModel.Instance.mixButtom.rain.g, NavigationViewModel.Instance.mixButtom.rain.b)); }
            // Colour changes are dropped while IsEnabled is false; alpha is not kept, and only a
            // changed channel bumps newTaskID.
            set { if (IsEnabled) { if (NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R || NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G || NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B) { NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R; NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G; NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B; newTaskID++; } } }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB; }
            // Every set bumps newTaskID, even when the value has not changed.
            set { NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value; newTaskID++; }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading runs the same OPEN command as an explicit open.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command name ignoring case; an unknown name throws and a non-string
            // parameter fails the cast.
            switch ((MB_RainPageCmd)Enum.Parse(typeof(MB_RainPageCmd), (string)parameter, true))
            {
                case MB_RainPageCmd.OPEN:
                    // The page thread is created only once while tPage is null.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RAIN;
                    newTaskID++;
                    // Enabled last, so colour edits are accepted only after the mode is set.
                    IsEnabled = true;
                    break;
                case MB_RainPageCmd.CLOSE:
                    // CLOSE keeps the stored rain values and MB_Mode.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Without a connection (conn_index of -1) nothing is queued and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is a fixed constant on this page rather than MB_Mode; byte 3 and bytes 6
                // and 7 are left as the slot had them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 12;
                // Little-endian speed: 1000 gives byte 4 = 232 and byte 5 = 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RainSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RainSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // Each of the three colour reads builds its own brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.RainColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.RainColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.RainColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Ring of 512 slots: after slot 511 the next write goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

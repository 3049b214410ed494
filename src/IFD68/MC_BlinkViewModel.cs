/*
 * Exposes the speed, the colour and the custom-colour flag of the mixCircle blink effect, and
 * copies them into a row of the connected device's send buffer. The values are stored in
 * NavigationViewModel.Instance.mixCircle.blink. This class converts them to int and
 * SolidColorBrush for the UI and bumps newTaskID when they change. OPEN creates the page thread if
 * needed, sets mre and selects MC_Mode 0x08. PageThread_Proc tags its row with the same 0x08 in
 * byte 3. CLOSE resets mre and clears IsEnabled.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.IFD68
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily; the public setter lets another instance replace it.
        /// </summary>
        private static MC_BlinkViewModel _instance;

        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BlinkViewModel();
                }
                return _instance;
            }
            set { _instance = value; }


        }
        /// <summary>
        /// Reads and writes blink.speed1. The setter stores (UInt16)value, so 70000 becomes 4464.
        /// newTaskID is bumped only when the stored value actually differs.
        /// </summary>
        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The getter returns a new opaque brush made from blink.r, g and b on every call. The
        /// setter copies all three channels and bumps newTaskID once when at least one channel
        /// differs. Alpha is dropped, and a null brush throws NullReferenceException.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Stored in blink.isCustomRGB and sent raw in byte 8. Every assignment bumps newTaskID,
        /// even when the value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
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
            // The parse ignores case. Unknown names raise ArgumentException.
            MC_BlinkPageCmd e = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);

            switch (e)
            {
                case MC_BlinkPageCmd.OPEN:
                    // The thread is only created when tPage is still null. Repeated OPENs just set
                    // mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // The 0x08 mode here equals byte 3 of the row that PageThread_Proc writes.
                    NavigationViewModel.Instance.MC_Mode = 0x08;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped entirely when conn_index is -1, meaning no device is chosen.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0, 1 and 3 get 0x08, 0x0b and 0x08, and bytes 4 and 5 get the speed low
                // byte first. For example, 500 (0x01F4) gives 0xF4, 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // Only For This HidDevice
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                // Byte 8 is the flag and bytes 9 to 11 are R, G and B. Each channel read builds a
                // fresh brush from the stored values, so the colour (255, 0, 64) lands as 255, 0,
                // 64.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // Moves to the next row, and the modulo keeps the index inside 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; // Only For This HidDevice
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512; // Only For This HidDevice
            }
        }
    }
}

/*
 * Backs the page for the blink entry of NavigationViewModel.Instance.mixCircle, exposing its
 * speed, colour and custom-RGB flag as properties that read and write that shared record directly.
 * An OPEN sent through PageCmd prepares the page machinery on first use, sets mre, stores BLINK in
 * the shared MC_Mode and bumps newTaskID, which the setters also bump whenever they change a
 * value. Each PageThread_Proc call writes one packet of mode, speed, flag and colour into the
 * current slot of the connected device's send buffer, then moves to the next slot of a 512-slot
 * ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        /// <summary>
        /// Singleton field filled on first read of Instance; the getter has no locking, and setting
        /// null lets the next read create a new instance.
        /// </summary>
        private static MC_BlinkViewModel instance;
        public static MC_BlinkViewModel Instance { get => instance ?? (instance = new MC_BlinkViewModel()); set => instance = value; }

        /// <summary>
        /// The stored field is UInt16, so the cast truncates larger ints modulo 65536 (70000
        /// becomes 4464); because the check compares before the cast, repeating such a value bumps
        /// newTaskID each time.
        /// </summary>
        public int BlinkSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.blink.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush BlinkColor
        {
            // Each read builds a new opaque brush from the stored channels, so editing the
            // returned brush leaves the stored colour alone.
            get => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            set
            {

                // Alpha is ignored: only the three colour channels are compared and copied.
                // Passing a null brush throws NullReferenceException.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            set
            {
                // No equality check here, so setting the same flag again still bumps newTaskID.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends OPEN as a digit string; Enum.Parse accepts numeric strings, so PageCmd_Execute
            // sees OPEN.
            PageCmd.Execute(((int)mc_blink_page_cmd.OPEN).ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Non-string parameters throw InvalidCastException and unknown names
            // ArgumentException; a numeric string that matches no member falls through both cases
            // with no effect.
            switch (Enum.Parse(typeof(mc_blink_page_cmd), (string)parameter, true))
            {
                case mc_blink_page_cmd.OPEN:
                    // tPage stays set after CLOSE, so only the first OPEN calls PageThreadInit and
                    // later ones just set mre.
                    if (tPage is null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case mc_blink_page_cmd.CLOSE:
                    // Resets mre and disables the page; tPage is kept for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No packet is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The slot is row writeAddr of the two-dimensional data array; bytes 2, 6 and 7
                // are not written and keep the slot's earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BLINK;
                // Speed is split low byte first: 1000 (0x03E8) writes 0xE8 into byte 4 and 0x03
                // into byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((BlinkSpeed >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (IsCustomRGB);
                // Red, green and blue go into bytes 9, 10 and 11, each read through a newly built
                // brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;


                // Advances and wraps the slot index, so after slot 511 the next packet goes to
                // slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

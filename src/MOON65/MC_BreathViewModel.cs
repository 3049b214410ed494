/*
 * Backs the page for the breath entry of NavigationViewModel.Instance.mixCircle, whose speed,
 * colour and custom-RGB flag are exposed as properties that go straight to that shared record.
 * Sending OPEN through PageCmd sets up the page machinery the first time, sets mre, stores BREATH
 * as MC_Mode and bumps newTaskID, the counter each changing setter also bumps. PageThread_Proc
 * then places one packet with mode, speed, flag and colour in the current slot of the connected
 * device's send buffer and steps to the next slot of a 512-slot ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Singleton field created on first access to Instance; no locking guards it, and a null
        /// assignment makes the next access build a new instance.
        /// </summary>
        private static MC_BreathViewModel instance;
        public static MC_BreathViewModel Instance { get => instance ?? (instance = new MC_BreathViewModel()); set => instance = value; }

        /// <summary>
        /// Speed is kept as UInt16, so ints beyond 65535 wrap (65536 becomes 0); the inequality
        /// test runs on the uncast int, so such values bump newTaskID on every set.
        /// </summary>
        public int BreathSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.breath.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush BreathColor
        {
            // A fresh opaque brush is built from the stored channels on each read, so changes to
            // it do not reach the stored colour.
            get => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            set
            {

                // Compares and stores only red, green and blue, dropping alpha; a null brush
                // throws NullReferenceException.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R || NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G || NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            set
            {
                // Always bumps newTaskID, even when the flag already had this value.
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // OPEN is passed as its number in string form, which Enum.Parse maps back to OPEN.
            PageCmd.Execute(((int)mc_breath_page_cmd.OPEN).ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A non-string parameter throws InvalidCastException and an unknown name
            // ArgumentException; a number outside the enum parses but matches no case, so nothing
            // runs.
            switch (Enum.Parse(typeof(mc_breath_page_cmd), (string)parameter, true))
            {
                case mc_breath_page_cmd.OPEN:
                    // Because CLOSE leaves tPage set, PageThreadInit runs only on the first OPEN
                    // and later opens only set mre.
                    if (tPage is null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case mc_breath_page_cmd.CLOSE:
                    // Resets mre and disables the page without clearing tPage.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped while conn_index is -1, so nothing is queued without a connection.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of the two-dimensional data array; bytes 2, 6 and 7 are left
                // as the slot held them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BREATH;
                // Speed in two bytes, low first: 256 (0x0100) writes 0x00 into byte 4 and 0x01
                // into byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((BreathSpeed >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (IsCustomRGB);
                // Bytes 9 to 11 take red, green and blue, each read through a newly built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;


                // Moves to the next slot and wraps at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

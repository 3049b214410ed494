/*
 * Backs the page for the bump entry of NavigationViewModel.Instance.mixCircle, with speed, colour
 * and custom-RGB flag read and written directly on that shared record. OPEN through PageCmd builds
 * the page machinery only when tPage is null, sets mre, records BUMP as the shared MC_Mode and
 * bumps newTaskID, which every changing setter bumps as well. PageThread_Proc packs mode, speed,
 * flag and colour into the current slot of the connected device's send buffer and advances the
 * slot round a 512-slot ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_BumpViewModel : ViewModelBase
    {
        /// <summary>
        /// Singleton field filled on first read of Instance, without locking; assigning null causes
        /// a new instance on the next read.
        /// </summary>
        private static MC_BumpViewModel instance;
        public static MC_BumpViewModel Instance { get => instance ?? (instance = new MC_BumpViewModel()); set => instance = value; }

        /// <summary>
        /// Stored as UInt16, so an int above 65535 is cut to its low 16 bits (70000 becomes 4464);
        /// the check compares the uncast value, so repeated sets of it keep bumping newTaskID.
        /// </summary>
        public int BumpSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.bump.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.bump.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush BumpColor
        {
            // Returns a new opaque brush built from the stored channels on every read; modifying
            // it does not change the stored colour.
            get => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.bump.r, NavigationViewModel.Instance.mixCircle.bump.g, NavigationViewModel.Instance.mixCircle.bump.b));
            set
            {

                // Only the colour channels take part, so alpha is discarded; a null brush throws
                // NullReferenceException.
                if (NavigationViewModel.Instance.mixCircle.bump.r != value.Color.R || NavigationViewModel.Instance.mixCircle.bump.g != value.Color.G || NavigationViewModel.Instance.mixCircle.bump.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.bump.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.bump.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.bump.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.bump.isCustomRGB;
            set
            {
                // Bumps newTaskID on every set, with no check for an unchanged flag.
                NavigationViewModel.Instance.mixCircle.bump.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // OPEN goes out as a digit string; Enum.Parse reads numeric strings, so
            // PageCmd_Execute receives OPEN.
            PageCmd.Execute(((int)mc_bump_page_cmd.OPEN).ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Throws InvalidCastException for a non-string parameter and ArgumentException for an
            // unknown name; an unmatched number is ignored by the switch.
            switch (Enum.Parse(typeof(mc_bump_page_cmd), (string)parameter, true))
            {
                case mc_bump_page_cmd.OPEN:
                    // tPage survives CLOSE, so only the first OPEN calls PageThreadInit and later
                    // ones just set mre.
                    if (tPage is null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BUMP;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case mc_bump_page_cmd.CLOSE:
                    // Resets mre and disables the page; tPage is left for reuse.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Targets row writeAddr of the two-dimensional data array; bytes 2, 6 and 7 are
                // not set here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)0x0B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BUMP;
                // Speed split low byte first: 600 (0x0258) writes 0x58 into byte 4 and 0x02 into
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((BumpSpeed >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (IsCustomRGB);
                // Red, green and blue fill bytes 9, 10 and 11, each from a newly built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;


                // Increments and wraps the slot index at 512, so the packet after slot 511 goes to
                // slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

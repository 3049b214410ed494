/*
 * Exposes the gradient speed held in the shared NavigationViewModel.Instance.mixCircle.gradient
 * and, while the page is open, queues it into the active device's send ring. The speed setter
 * writes into the shared store and increments newTaskID. OPEN starts the page thread once, sets
 * mre and sets MC_Mode to GRADIENT. PageThread_Proc then writes that MC_Mode value and the speed
 * into one row per call.
 */
using RenraDex.Helpers;
using RenraDex.Properties;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK75
{
    public class MC_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily constructed on the first read of Instance; setting it to null makes the next read
        /// build a new one.
        /// </summary>
        private static MC_GradientViewModel instance;
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_GradientViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
      
        /// <summary>
        /// Backed by the ushort speed1, so the range is 0 to 65535, and the setter's cast wraps
        /// anything outside it; -2 becomes 65534. newTaskID changes only on a real change.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Passes a string looked up by key to PageCmd; it must parse as an MC_GradientPageCmd
        /// name.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(ObfuscatedStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive. A non-string parameter or an unknown name throws.
            switch ((MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true))
            {
                case MC_GradientPageCmd.OPEN:
                    // The thread is created only on the first OPEN; after that, OPEN just sets mre
                    // again.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();
                    // MC_Mode is shared, and PageThread_Proc sends it at index 3, so the row
                    // carries whatever mode was set most recently.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    this.mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // If conn_index is -1, no row is queued and writeAddr is unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                // Unlike the other mode pages, which write a fixed byte here, this page writes the
                // current MC_Mode cast to a byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Speed 400 (0x0190) gives 0x90 at index 4 and 0x01 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps after 512 rows, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

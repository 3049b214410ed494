/*
 * Stores the bump mode's speed, colour and custom-colour flag in the shared mixCircle.bump on
 * NavigationViewModel, and real changes bump newTaskID. OPEN, which page load also issues, selects
 * bump in the shared MC_Mode and creates the page thread only the first time, then sets mre. CLOSE
 * resets mre without discarding the thread. PageThread_Proc fills one row of the active
 * connection's HID send ring with mode, speed, flag and RGB, then moves the write index on.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// Command names are parsed case-insensitively from the PageCmd string, so renaming a member
    /// changes which strings are accepted.
    /// </summary>
    /// <summary>
    /// View model for the bump effect page. Its properties map directly onto the shared
    /// mixCircle.bump data on NavigationViewModel.
    /// </summary>
    public class MC_BumpViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily built on first read of Instance. Assigning Instance swaps the object that all
        /// later reads return.
        /// </summary>
        private static MC_BumpViewModel instance;
        public static MC_BumpViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_BumpViewModel();
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// The ushort cast wraps out-of-range input: 70000 is kept as 4464. newTaskID only
        /// increases when the value actually differs.
        /// </summary>
        public int BumpSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.bump.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.bump.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Builds a new opaque brush from the stored channels on each read, since Color.FromRgb
        /// sets alpha to 255.
        /// </summary>
        public SolidColorBrush BumpColor
        {
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.bump.r, NavigationViewModel.Instance.mixCircle.bump.g, NavigationViewModel.Instance.mixCircle.bump.b)); }
            set
            {
                // Only R, G and B are compared, so an alpha-only change is dropped without a new
                // task id. A null brush throws.
                if (NavigationViewModel.Instance.mixCircle.bump.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.bump.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.bump.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.bump.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.bump.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.bump.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Bumps newTaskID on every assignment, even when the byte is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.bump.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.bump.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Load goes through PageCmd with "OPEN", so it runs the same steps as an explicit
            // open.
            PageCmd.Execute(MC_BumpPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Throws on a non-string parameter, a null string or an unknown name. Numeric strings
            // parse even without a matching member and then hit neither case.
            MC_BumpPageCmd cmd = (MC_BumpPageCmd)System.Enum.Parse(typeof(MC_BumpPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BumpPageCmd.OPEN:
                    // CLOSE leaves tPage set, so PageThreadInit(30) runs only on the first OPEN.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    // Replaces whatever mode another page put in the shared MC_Mode.
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.BUMP;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BumpPageCmd.CLOSE:
                    // The bump settings stay stored for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written and writeAddr stays the same when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The row chosen by writeAddr gets the head command in column 0, the master
                // command in 1 and the mode in 3. Columns 2, 6 and 7 are left with their earlier
                // contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BUMP;
                // Low byte in column 4 and high byte in column 5: 258 (0x0102) gives 0x02 and
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((BumpSpeed) >> 8);
                // The flag is copied as stored.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//RGB
                // Columns 9 to 11 come from three separate BumpColor reads, each building a new
                // brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                // The index moves only after the row is complete, then wraps at 512, so 511
                // becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

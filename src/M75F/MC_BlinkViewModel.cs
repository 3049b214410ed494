/*
 * Keeps the speed, colour and custom-colour flag of the blink mode in NavigationViewModel's shared
 * mixCircle.blink, and every real change bumps newTaskID. Opening the page, on load or by command,
 * sets the shared MC_Mode to blink and creates the page thread once, then sets mre. CLOSE resets
 * mre and leaves the thread in place for the next OPEN. PageThread_Proc packs the mode, speed,
 * flag and colour into one row of the active connection's HID send ring and advances its write
 * index.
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
    /// View model for the blink effect page. Speed, color and the custom color flag all live in the
    /// shared mixCircle.blink data on NavigationViewModel.
    /// </summary>
    public class MC_BlinkViewModel : ViewModelBase
    {
        /// <summary>
        /// Built on the first read of Instance. Assigning Instance replaces the object that every
        /// later caller receives.
        /// </summary>
        private static MC_BlinkViewModel instance;
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_BlinkViewModel();
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// The value is cast to ushort before storing, so 70000 becomes 4464 and -1 becomes 65535.
        /// newTaskID only moves when the value differs from what is stored.
        /// </summary>
        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored r, g and b. Color.FromRgb makes it fully
        /// opaque, so any alpha set through the setter is lost.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b)); }
            set
            {
                // Only the R, G and B channels are compared, so a brush that differs in alpha
                // alone changes nothing and adds no task id. A null brush throws here.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike speed and colour, this setter bumps newTaskID on every write, even when the byte
        /// is unchanged.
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
            // Goes through PageCmd so that page load and an explicit OPEN share one code path.
            PageCmd.Execute(MC_BlinkPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Throws on a non-string parameter, a null string or an unknown name. A numeric string
            // parses even if it names no member, and then matches neither case.
            MC_BlinkPageCmd cmd = (MC_BlinkPageCmd)System.Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    // CLOSE never clears tPage, so PageThreadInit(30) is reached only on the first
                    // OPEN.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    // Overwrites the mode chosen by any other effect page, since MC_Mode is
                    // shared.
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.BLINK;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    // The stored speed, colour and flag stay as they were for the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No row is written and writeAddr stays put while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The row at writeAddr gets the head command in column 0, the master command in 1
                // and the mode in 3. Columns 2, 6 and 7 are not written and keep their earlier
                // contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BLINK;
                // Low byte then high byte: a speed of 300 (0x012C) gives 0x2C in column 4 and 0x01
                // in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((BlinkSpeed) >> 8);
                // The flag byte is copied as stored, with no mapping to 0 or 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//RGB
                // Each BlinkColor read builds a fresh brush, so columns 9 to 11 come from three
                // separate reads of the shared r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // The index moves only once the row is complete, and wraps at 512: 511 goes to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

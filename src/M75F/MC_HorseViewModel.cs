/*
 * Keeps the horse mode's speed, colour and custom-colour flag in NavigationViewModel's shared
 * mixCircle.horse, and changes bump newTaskID. OPEN, which page load also sends, makes horse the
 * shared MC_Mode and creates the page thread on first use, then sets mre. CLOSE resets mre and
 * keeps the thread for later opens. PageThread_Proc packs mode, speed, flag and colour into one
 * row of the active connection's HID send ring and advances its write index.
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
    /// View model for the chase effect page. Its speed, color and custom color flag live in the
    /// shared mixCircle.horse data on NavigationViewModel.
    /// </summary>
    public class MC_HorseViewModel : ViewModelBase
    {
        /// <summary>
        /// Created the first time Instance is read. The setter lets another object stand in for all
        /// later readers.
        /// </summary>
        private static MC_HorseViewModel instance;
        public static MC_HorseViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_HorseViewModel();
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// The ushort cast wraps the int: 65536 is stored as 0 and -1 as 65535. newTaskID changes
        /// only when the stored value does.
        /// </summary>
        public int HorseSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.horse.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.horse.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.horse.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read produces a new opaque brush from the stored r, g and b, since FromRgb sets
        /// alpha to 255.
        /// </summary>
        public SolidColorBrush HorseColor
        {
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.horse.r, NavigationViewModel.Instance.mixCircle.horse.g, NavigationViewModel.Instance.mixCircle.horse.b)); }
            set
            {
                // The comparison skips alpha, so an alpha-only difference is ignored and adds no
                // task id. A null brush throws.
                if (NavigationViewModel.Instance.mixCircle.horse.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.horse.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.horse.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.horse.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.horse.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.horse.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every assignment bumps newTaskID, including one that repeats the stored byte.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.horse.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.horse.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes the load through PageCmd so it follows the same steps as an explicit OPEN.
            PageCmd.Execute(MC_HorsePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Throws for a non-string parameter, a null string or an unknown name. A numeric
            // string with no matching member still parses and then matches no case.
            MC_HorsePageCmd cmd = (MC_HorsePageCmd)System.Enum.Parse(typeof(MC_HorsePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_HorsePageCmd.OPEN:
                    // After the first OPEN, tPage stays set through CLOSE, so later opens only set
                    // mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    // Overwrites the shared MC_Mode that the other effect pages also write.
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.HORSE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_HorsePageCmd.CLOSE:
                    // The horse settings remain stored and are resent after the next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, nothing is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Column 0 takes the head command, 1 the master command and 3 the mode. Columns 2,
                // 6 and 7 of the row keep whatever was there before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.HORSE;
                // Low byte, then high byte: 300 (0x012C) gives 0x2C in column 4 and 0x01 in column
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HorseSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((HorseSpeed) >> 8);
                // The flag byte goes into column 8 as stored.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//RGB
                // Three reads of HorseColor, each building a new brush, fill columns 9, 10 and 11
                // with R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HorseColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HorseColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HorseColor.Color.B;
                // Moves to the next row only once this row is full, wrapping modulo 512 so 511 is
                // followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

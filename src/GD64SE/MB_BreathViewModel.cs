/*
 * Exposes the breath lighting settings kept in NavigationViewModel.Instance.mixButtom.breath as
 * bindable properties and queues them in the active connection's send buffer. Each setter writes
 * straight into that shared breath record and bumps newTaskID. The OPEN command creates the page
 * thread once with PageThreadInit(30), sets mre, switches MB_Mode to BREATH and enables the page.
 * CLOSE resets mre and disables the page. Each PageThread_Proc call fills one slot of the buffer
 * at writeAddr and then moves writeAddr on, wrapping at 512.
 */
namespace RenraDex.Keyboard.GD64SE
{
    using System;
    using System.Windows.Media;

    public class MB_BreathViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read.
        /// </summary>
        static MB_BreathViewModel instance;
        public static MB_BreathViewModel Instance
        {
            // The instance is created on first read. Assigning null through the setter makes the
            // next read build a fresh one.
            get
            {
                if (instance == null)
                {
                    instance = new MB_BreathViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// The speed is stored as a ushort, so the default unchecked cast keeps only the low 16
        /// bits: 70000 is stored as 4464. newTaskID moves only when the stored value differs from
        /// the new one.
        /// </summary>
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BreathColor
        {
            get
            {
                // A new brush is built from the stored bytes on each read, so changing a returned
                // brush does not change the stored colour.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r,
                    NavigationViewModel.Instance.mixButtom.breath.g,
                    NavigationViewModel.Instance.mixButtom.breath.b));
            }
            set
            {
                // Colour changes are ignored while the page is disabled. newTaskID moves only when
                // at least one of the three channels differs.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB; }
            set
            {
                // Unlike the other setters, this one writes the value and bumps newTaskID even
                // when the value is unchanged.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends the OPEN command through PageCmd when the page loads.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Always returns true, so PageCmd never refuses a command here.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" and "OPEN" both match. A null or non-string
            // parameter makes Enum.Parse throw ArgumentNullException, and an unknown name throws
            // ArgumentException.
            switch ((MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd),
                (parameter as string), true))
            {
                case MB_BreathPageCmd.OPEN:
                    // The page thread is created only once. Later OPEN commands reuse it and only
                    // set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                    .conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                    .conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                    .conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
                // The speed is sent little-endian over bytes 3 and 4. For example, 300 (0x012C)
                // puts 44 in byte 3 and 1 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                    .conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(BreathSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                    .conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((BreathSpeed) >> 8);
                // This method does not write bytes 5 and 6. Byte 7 carries IsCustomRGB, and bytes
                // 8 to 10 carry the red, green and blue channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.
                    conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // Each channel read calls the BreathColor getter again, which builds a new brush
                // from the same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                    .conn_index].hidDev.sendBuf.writeAddr, 8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                    .conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                    .conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.B;
                // Moves writeAddr to the next slot and wraps at 512: after slot 511 is written,
                // writeAddr becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                   .hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

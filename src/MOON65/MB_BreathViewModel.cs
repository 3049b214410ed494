/*
 * Exposes breath settings stored in NavigationViewModel.Instance.mixButtom.breath and encodes them
 * for the device. Property setters write straight into that shared struct and increment newTaskID
 * when they accept a change. OPEN creates the page thread on first use, switches MB_Mode to breath
 * and enables the page; CLOSE resets mre and disables it. PageThread_Proc fills one row of the
 * active connection's 512-row send ring with a fixed header, the speed, the custom-RGB flag and
 * the colour, then advances the write position.
 */
namespace RenraDex.Keyboard.MOON65
{
    using RenraDex.Helpers;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class MB_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static MB_BreathViewModel _instance;

        /// <summary>
        /// The first get creates the instance, and later gets return it. The setter swaps it out,
        /// and null causes a new one on the next get.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_BreathViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// The int is cast to ushort on store, so 70000 becomes 4464. Setting the current value
        /// again returns before newTaskID is touched.
        /// </summary>
        public int BreathSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.breath.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 == value)
                    return;
                NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                ++newTaskID;
            }
        }

        public SolidColorBrush BreathColor
        {
            // Builds a new brush from the three stored bytes on every get.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            set
            {
                // Rejected while IsEnabled is false, and also when all three channels match the
                // stored colour, so only real edits count.
                if (!IsEnabled || NavigationViewModel.Instance.mixButtom.breath.r == value.Color.R && 
NavigationViewModel.Instance.mixButtom.breath.g == value.Color.G && NavigationViewModel.Instance.mixButtom.breath.b == value.Color.B)
                    return;
                NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                ++newTaskID;
            }
        }

        /// <summary>
        /// Stores the byte and increments newTaskID on every set, even when the value has not
        /// changed.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                ++newTaskID;
            }
        }

        /// <summary>
        /// Loading the page runs OPEN, so GlobalValue.PAGE_CMD_OPEN must parse as
        /// mb_breath_page_cmd.OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) => this.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);

        public override bool PageCmd_CanExecute(object parameter) => true;

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case and throws for a name that is not a member; members other than
            // OPEN and CLOSE do nothing.
            switch ((mb_breath_page_cmd)Enum.Parse(typeof(mb_breath_page_cmd), (string)parameter, true))
            {
                case mb_breath_page_cmd.OPEN:
                    // The thread is made only when tPage is still null, so reopening reuses it.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // Replaces whatever mode another page stored in the shared MB_Mode.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case mb_breath_page_cmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Returns without touching the ring when no connection is active.
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
            // Byte 3 is left unwritten here; only the blink row fills it.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            // Low byte first: 1000 is 0x03E8, so byte 4 gets 232 and byte 5 gets 3.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
            // This method does not write bytes 6 and 7; the flag goes in byte 8 and the colour in
            // bytes 9 to 11.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;
            // One row per call; the position wraps from 511 back to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr + 1) % 512;
        }
    }
}


/*
 * Binds the gradient effect's speed to NavigationViewModel.Instance.mixCircle.gradient.speed1 and,
 * with a device connected, queues a mode-and-speed packet in that device's 512-slot send buffer.
 * OPEN creates the page thread once, sets mre, selects GRADIENT as MC_Mode, increments newTaskID
 * and enables the page, and CLOSE resets mre and disables it. Unlike the other effect pages, the
 * packet takes its mode byte from the current MC_Mode rather than from a fixed constant.
 */
namespace RenraDex.Keyboard.M96F
{
    public class MC_GradientViewModel : Helpers.ViewModelBase
    {
        #region PUBLIC_FIELDS
        private static MC_GradientViewModel _Instance = null;
        public static MC_GradientViewModel Instance
        {
            get
            {
                // Created on the first read of Instance; the setter can replace or clear it.
                if (_Instance == null)
                {
                    _Instance = new MC_GradientViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        public int GradientSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.gradient.speed1;
            set
            {
                // The ushort is widened for the comparison. The cast on store keeps the low 16
                // bits, so 65536 becomes 0, and newTaskID moves only on a real change.
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends OPEN as its number in text, and Enum.Parse restores the enum member.
            this.PageCmd.Execute("" + (int)MC_GradientPageCmd.OPEN);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A parameter that is not a string throws on the cast, and an unknown name throws from
            // Enum.Parse.
            switch ((MC_GradientPageCmd)System.Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true))
            {
                case MC_GradientPageCmd.OPEN:
                    //此PAGE与整个应用程序生命周期相同
                    if (this.tPage == null)
                    {
                        // Only the first OPEN creates the page thread.
                        this.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.GRADIENT;
                    newTaskID++;

                    this.IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    //此PAGE被关闭不编制OFF
                    mre.Reset();
                    // CLOSE sends no packet and keeps MC_Mode and the speed.
                    this.IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // No packet is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xB;
                // The mode byte is whatever MC_Mode holds now. OPEN set it to GRADIENT, but if
                // another page has since changed MC_Mode, that value is sent instead.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Little-endian: 1000 (0x03E8) gives 0xE8 in byte 4 and 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);
                // Advances and wraps the index at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Exposes the gradient speed from NavigationViewModel.Instance.mixButtom.gradient as a bindable
 * property and queues it in the active connection's send buffer. The setter bumps newTaskID only
 * when the stored speed changes. OPEN creates the page thread once with PageThreadInit(30), sets
 * mre, switches MB_Mode to GRADIENT and enables the page. CLOSE resets mre and disables it. Each
 * PageThread_Proc call fills bytes 0 to 4 of one slot at writeAddr and then moves writeAddr on,
 * wrapping at 512.
 */
namespace RenraDex.Keyboard.GD64SE
{
    using System;

    public class MB_GradientViewModel : Helpers.ViewModelBase
    {
        static MB_GradientViewModel instance;
        public static MB_GradientViewModel Instance
        {
            get
            {
                // The instance is created on first read. Assigning null through the setter makes
                // the next read build a new one.
                if (instance == null)
                {
                    instance = new MB_GradientViewModel();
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
        /// bits: 65536 is stored as 0.
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.gradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Always returns true, so PageCmd never refuses OPEN or CLOSE here.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A null or non-string parameter throws ArgumentNullException,
            // and an unknown name throws ArgumentException.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd),
                (parameter as string), true))
            {
                case MB_GradientPageCmd.OPEN:
                    // The page thread is created only on the first OPEN; later OPENs only set mre
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is queued and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 takes the shared mixButtom.mode, as the EQ record does, rather than a
                // constant.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel
                    .Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance
                    .mixButtom.mode;
                // The speed is sent little-endian. For example, 1000 (0x03E8) puts 232 in byte 3
                // and 3 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                    .conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance
                    .conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((GradientSpeed) >> 8);
                // Moves to the next slot and wraps at 512: slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index]
                    .hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

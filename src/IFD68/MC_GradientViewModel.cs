/*
 * Holds the gradient lighting speed for the mix circle and writes it, with the current mode, into
 * output rows for the connected device. The speed lives in
 * NavigationViewModel.Instance.mixCircle.gradient, and only a real change increments newTaskID.
 * OPEN creates the page thread once, sets mre and makes gradient the shared MC_Mode; CLOSE resets
 * mre. PageThread_Proc fills one row of the active connection's send buffer and advances the write
 * index.
 */
namespace RenraDex.Keyboard.IFD68
{
    using static ObfuscatorRuntime.HiddenStrings;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class MC_GradientViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Holds the single instance; it is null until Instance is first read.
        /// </summary>
        private static MC_GradientViewModel mC_GradientViewModel;
        /// <summary>
        /// Created lazily on first read with no locking; assigning null through the setter makes
        /// the next read create a new instance.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (mC_GradientViewModel == null)
                {
                    mC_GradientViewModel = new MC_GradientViewModel();
                }
                return mC_GradientViewModel;
            }
            set
            {
                mC_GradientViewModel = value;
            }
        }

        public int GradientSpeed
        {
            get
            {
                return (int)NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                // Comparison happens before the ushort cast, so a value outside 0 to 65535 is
                // still treated as a change and then stored truncated, such as 65536 stored as 0
                // in an unchecked context.
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = ((ushort)value);
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends the string from Get(16800) through PageCmd, so page load and explicit commands
            // share one path.
            PageCmd.Execute(Get(16800));
        }


        #region 页面命令CMD
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Needs a string that names a MC_GradientPageCmd member, case ignored; a non-string
            // fails the cast and an unknown name throws.
            var type = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (type)
            {
                case MC_GradientPageCmd.OPEN:
                    // Creating the thread only while tPage is null means later opens reuse it and
                    // just set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 线程
        public override void PageThread_Proc()
        {
            // Rows are written only while a connection index is set; -1 skips the whole step.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;                //预设模式和初值
                // Byte 3 comes from the shared MC_Mode instead of a constant. OPEN sets it to
                // GRADIENT, but whatever value MC_Mode holds when this runs is what gets sent, cut
                // to its low byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Low byte first, then high: a speed of 1000 sends 232 in byte 4 and 3 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed; //渐变速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);
                // Moves to the next row only after bytes 0 to 5 are set, since each index above
                // reads writeAddr; 0x200 wraps it from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }
        }
        #endregion
    }
}

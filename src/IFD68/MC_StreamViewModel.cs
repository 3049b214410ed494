/*
 * Holds the stream lighting speed for the mix circle and writes it into output rows for the
 * connected device. The speed is kept in NavigationViewModel.Instance.mixCircle.stream, and
 * newTaskID goes up only when it really changes. OPEN creates the page thread once, sets mre and
 * selects stream as the shared MC_Mode, while CLOSE resets mre. PageThread_Proc writes one row of
 * the active connection's send buffer and moves its write index on.
 */
namespace RenraDex.Keyboard.IFD68
{
    using static ObfuscatorRuntime.HiddenStrings;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class MC_StreamViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Holds the single instance; null until the first read of Instance.
        /// </summary>
        private static MC_StreamViewModel mC_StreamViewModel;
        /// <summary>
        /// First read creates the instance without any locking; setting null makes the next read
        /// create a new one.
        /// </summary>
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (mC_StreamViewModel == null)
                {
                    mC_StreamViewModel = new MC_StreamViewModel();
                }
                return mC_StreamViewModel;
            }
            set
            {
                mC_StreamViewModel = value;
            }
        }

        public int StreamSpeed
        {
            get
            {
                return (int)NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                // Comparison before the ushort cast: an out-of-range value counts as a change and
                // is stored truncated in an unchecked context.
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = ((ushort)value);
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Runs the string from Get(16800) through PageCmd, so page load uses the command
            // switch.
            PageCmd.Execute(Get(16800));
        }


        #region 页面命令CMD
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Needs a string naming a MC_StreamPageCmd member, case ignored; a non-string or
            // unknown name throws.
            var type = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (type)
            {
                case MC_StreamPageCmd.OPEN:
                    // The thread is built on the first open only; later opens call only mre.Set.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StreamPageCmd.CLOSE:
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
            // Skipped entirely while conn_index is -1, leaving writeAddr unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;                //预设模式和初值
                // Byte 3 is the constant 5 for this mode; bytes 2 and 6 onward are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                // Little endian over two bytes: a speed of 256 sends 0 in byte 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;//流水速度;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // Advanced only after bytes 0 to 5 are set, because they all index by writeAddr;
                // the modulo wraps 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;

            }
        }
        #endregion
    }
}

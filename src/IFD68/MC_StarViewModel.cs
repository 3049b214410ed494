/*
 * Holds the star lighting speed for the mix circle and writes it into output rows for the
 * connected device. The speed is kept in NavigationViewModel.Instance.mixCircle.star, and only a
 * real change increments newTaskID. OPEN makes the page thread once, sets mre and selects star as
 * the shared MC_Mode, while CLOSE resets mre. PageThread_Proc fills one row of the active
 * connection's send buffer and advances the write index.
 */
namespace RenraDex.Keyboard.IFD68
{
    using static ObfuscatorRuntime.HiddenStrings;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class MC_StarViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Single instance field, null until Instance is first read.
        /// </summary>
        private static MC_StarViewModel mC_StarViewModel;
        /// <summary>
        /// Lazily created with no locking; assigning null through the setter makes the next read
        /// create a new instance.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (mC_StarViewModel == null)
                {
                    mC_StarViewModel = new MC_StarViewModel();
                }
                return mC_StarViewModel;
            }
            set
            {
                mC_StarViewModel = value;
            }
        }

        public int StarSpeed
        {
            get
            {
                return (int)NavigationViewModel.Instance.mixCircle.star.speed1;
            }
            set
            {
                // The int is checked against the stored ushort before the cast, so out-of-range
                // input counts as a change and is stored truncated in an unchecked context.
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = ((ushort)value);
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes the string from Get(16800) to PageCmd, so loading the page runs the command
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
            // Accepts only a string naming a MC_StarPageCmd member, case ignored; anything else
            // throws.
            var type = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (type)
            {
                case MC_StarPageCmd.OPEN:
                    // Later opens reuse the existing thread and only call mre.Set again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_StarPageCmd.CLOSE:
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
            // No connection index means no row is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;                //预设模式和初值
                // Byte 3 is the constant 6 for this mode; bytes 2, 6 and higher are not touched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                // Split little endian: a speed of 513 sends 1 in byte 4 and 2 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;//星星速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                // Moved only after the row is filled, since every write uses writeAddr; it wraps
                // from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }
        }
        #endregion
    }
}

/*
 * Holds the steady color lighting settings for the mix circle and writes them into output rows for
 * the connected device. Color and the custom RGB flag live in
 * NavigationViewModel.Instance.mixCircle.normally; a color change increments newTaskID and raises
 * a change notification. OPEN creates the page thread once, sets mre and makes this the shared
 * MC_Mode, while CLOSE resets mre. PageThread_Proc packs mode, flag and color into one row of the
 * active connection's send buffer and advances the write index.
 */
namespace RenraDex.Keyboard.IFD68
{
    using static ObfuscatorRuntime.HiddenStrings;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public class MC_NormallyViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Single instance backing field; null until first read through Instance.
        /// </summary>
        private static MC_NormallyViewModel mC_NormallyViewModel;
        /// <summary>
        /// Built lazily on first read without locking; the setter may replace it, and a null value
        /// means a new instance on the next read.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (mC_NormallyViewModel == null)
                {
                    mC_NormallyViewModel = new MC_NormallyViewModel();
                }
                return mC_NormallyViewModel;
            }
            set
            {
                mC_NormallyViewModel = value;
            }
        }

        public SolidColorBrush NormallyColor
        {
            get
            {
                // Builds a new brush from the stored bytes on every read, so changing a returned
                // brush does not change the stored color.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));//灯光颜色
            }
            set
            {
                // All three channels are compared; only a difference in at least one stores the
                // new bytes and bumps newTaskID.
                if ((NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Unlike the breath color setter, this one also raises a change notification,
                    // using the name from Get(20778), and only when the color changed.
                    RaisePropertyChanged(Get(20778));
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            set
            {
                // Stores and bumps newTaskID on every set, including a set to the same value.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Runs the string from Get(16800) through PageCmd, so loading the page takes the same
            // path as a command.
            PageCmd.Execute(Get(16800));
        }


        #region 页面命令CMD
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter has to be a string naming a MC_NormallyPageCmd member, case ignored;
            // other objects fail the cast and unknown names throw.
            var type = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (type)
            {
                case MC_NormallyPageCmd.OPEN:
                    // The thread is made once; on later opens only mre.Set runs.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Marks this mode as active in the shared MC_Mode and bumps newTaskID even if
                    // no setting changed.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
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
            // When conn_index is -1 no row is written and writeAddr stays as it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // This mode sends no speed, so bytes 2 and 4 to 7 of the row are not written and
                // keep their earlier contents; byte 3 is the constant 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;                //预设模式和初值
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                // Byte 8 carries the custom RGB flag, and bytes 9 to 11 carry red, green and blue,
                // each read from a newly built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;//流水光颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // Advanced only after the row is filled, because every index above uses the
                // current writeAddr; the modulo keeps it within 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }
        }
        #endregion
    }
}

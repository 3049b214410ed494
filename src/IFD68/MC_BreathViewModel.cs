/*
 * Holds the breath lighting settings for the mix circle and turns them into output rows for the
 * connected device. Speed, color and the custom RGB flag are not stored here; they are read from
 * and written to NavigationViewModel.Instance.mixCircle.breath, and changes increment newTaskID.
 * An OPEN command creates the page thread the first time, sets mre and makes breath the shared
 * MC_Mode, while CLOSE resets mre. PageThread_Proc packs the current values into one row of the
 * active connection's send buffer and then advances that buffer's write index.
 */
namespace RenraDex.Keyboard.IFD68
{
    using static ObfuscatorRuntime.HiddenStrings;

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public class MC_BreathViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field of the single instance; it stays null until Instance is first read.
        /// </summary>
        private static MC_BreathViewModel mC_BreathViewModel;
        /// <summary>
        /// Built lazily on first read without any locking; the setter can swap the instance, and
        /// assigning null makes the next read build a fresh one.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (mC_BreathViewModel == null)
                {
                    mC_BreathViewModel = new MC_BreathViewModel();
                }
                return mC_BreathViewModel;
            }
            set
            {
                mC_BreathViewModel = value;
            }
        }

        public int BreathSpeed
        {
            get
            {
                return (int)NavigationViewModel.Instance.mixCircle.breath.speed1;
            }
            set
            {
                // The int is compared against the stored ushort before the cast, so newTaskID
                // moves only on a real change; in an unchecked context 70000 would be stored as
                // 4464 and -1 as 65535.
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = ((ushort)value);
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BreathColor
        {
            get
            {
                // A new brush is built from the three stored bytes on every read, so no caller
                // shares a brush instance with another.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));//灯光颜色
            }
            set
            {
                // Each channel is compared on its own; assigning the same color again leaves the
                // stored bytes and newTaskID unchanged.
                if ((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }
            set
            {
                // Unlike the speed and color setters, this one increments newTaskID even when the
                // value does not change.
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Forwards the string from Get(16800) through PageCmd, so loading the page runs the
            // same switch as an explicit command.
            PageCmd.Execute(Get(16800));
        }


        #region 页面命令CMD
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MC_BreathPageCmd member, case ignored; any
            // other object fails the cast, and an unknown name makes Enum.Parse throw.
            var type = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (type)
            {
                case MC_BreathPageCmd.OPEN:
                    // The thread is built only while tPage is still null, so reopening the page
                    // reuses it, while mre.Set still runs on every open.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Setting the shared MC_Mode and bumping newTaskID on each open marks breath
                    // as active even when no value has changed.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:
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
            // With conn_index at -1 nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Every index uses the current writeAddr, so bytes 0 to 11 of one row are filled
                // before it moves; bytes 2, 6 and 7 are not written here and keep whatever that
                // row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;                //预设模式和初值
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // Speed is split little endian over bytes 4 and 5: a speed of 300 puts 44 in byte
                // 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;//呼吸速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each of these three reads builds a new brush, all from the same stored r, g and
                // b bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;//呼吸颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                // Advancing only after the row is complete keeps every write above on one row; the
                // modulo wraps 511 back to 0, so writeAddr stays within 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }
        }
        #endregion
    }
}

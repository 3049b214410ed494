/*
 * Binds the normally effect's colour and custom-colour flag to
 * NavigationViewModel.Instance.mixCircle.normally. This effect has no speed setting. Changes to
 * the shared fields increment newTaskID. OPEN starts the page thread once, signals mre, and makes
 * NORMALLY the shared MC_Mode. CLOSE resets mre. Each pass of PageThread_Proc writes a colour-only
 * row into the connected device's send buffer and advances the write index round 512 rows.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public partial class MC_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// 当前实例【通过静态实例方法构造单例对象公共访问】
        /// </summary>
        private static MC_NormallyViewModel _Instance;
        /// <summary>
        /// Lazily builds the single instance on first access. The setter can swap it, and null
        /// triggers a rebuild on the next read.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_NormallyViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        public SolidColorBrush NormallyColor
        {
            get
            {
                // Builds a new brush from the stored bytes on each read. Changing that brush does
                // not alter the stored colour.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                    NavigationViewModel.Instance.mixCircle.normally.r,
                    NavigationViewModel.Instance.mixCircle.normally.g,
                    NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // The red, green and blue channels are compared one by one, and alpha plays no
                // part. If any channel differs, all three are stored. A null value throws before
                // any write.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;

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
                // The flag is stored and newTaskID incremented on every assignment, whether or not
                // the value differs.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load issues OPEN through PageCmd, so it follows the same branch a user command
            // would.
            PageCmd.Execute(MC_NormallyPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command name matches case-insensitively. An unknown name, null or a non-string
            // parameter throws instead of reaching the default branch.
            switch ((MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true))
            {
                case MC_NormallyPageCmd.OPEN:
                {
                    // Only the first OPEN creates the thread. Later ones find tPage set and skip
                    // straight to signalling mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    // Switching the shared mode to NORMALLY increments newTaskID, just as a
                    // setting change does.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;

                    IsEnabled = true;
                    break;
                }
                case MC_NormallyPageCmd.CLOSE:
                {
                    // CLOSE resets mre but leaves the chosen mode and stored colour alone.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                }
                default:
                {
                    break;
                }
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1 no row is written. Otherwise byte 3 gets 0x07, bytes 8 to 11
            // carry the flag and colour, and the speed bytes 4 and 5 are not written, since this
            // effect has no speed. For example, colour (255, 128, 0) puts 0xFF, 0x80 and 0x00 into
            // bytes 9, 10 and 11.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                //0填8
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                //1填11
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                //3填7
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x07;
                //8填isCustomRGB
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                //9填r
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                //10填g
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                //11填b
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // Advancing happens after the row is complete, so one call fills exactly one row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The index wraps from 511 back to 0, so the buffer behaves as a 512-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

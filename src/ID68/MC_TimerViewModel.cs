/*
 * Binds the timer effect's speed, colour and custom-colour flag to
 * NavigationViewModel.Instance.mixCircle.timer, so the values live in the shared navigation model.
 * Effective changes increment newTaskID. OPEN creates the page thread once, signals mre, and
 * selects TIMER as the shared MC_Mode. CLOSE resets mre. While running, PageThread_Proc encodes
 * speed, flag and colour into one row of the connected device's send buffer and advances the write
 * index round a 512-row ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MC_TimerViewModel : ViewModelBase
    {
        /// <summary>
        /// 当前实例【通过静态实例方法构造单例对象公共访问】
        /// </summary>
        private static MC_TimerViewModel _Instance;
        /// <summary>
        /// Builds the single instance on first read. The setter can substitute another, and null
        /// leads to a fresh one next time.
        /// </summary>
        public static MC_TimerViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_TimerViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Speed is narrowed to UInt16 when stored, so 65536 wraps to 0 and negative values wrap
        /// from the top.
        /// </summary>
        public int TimerSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.timer.speed1;
            }
            set
            {
                // An equal value is ignored, and neither the field nor newTaskID changes.
                if (NavigationViewModel.Instance.mixCircle.timer.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.timer.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush TimerColor
        {
            get
            {
                // Every read returns a new brush from the three stored bytes, so the caller's copy
                // is detached from the fields.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                    NavigationViewModel.Instance.mixCircle.timer.r,
                    NavigationViewModel.Instance.mixCircle.timer.g,
                    NavigationViewModel.Instance.mixCircle.timer.b));
            }
            set
            {
                // Alpha is neither compared nor kept. A change in any one channel stores all
                // three, and a null value throws before that.
                if (NavigationViewModel.Instance.mixCircle.timer.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.timer.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.timer.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.timer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.timer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.timer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.timer.isCustomRGB;
            }
            set
            {
                // There is no equality check here, so even reassigning the same flag increments
                // newTaskID.
                NavigationViewModel.Instance.mixCircle.timer.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load triggers OPEN through PageCmd.
            PageCmd.Execute(MC_TimerPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when parsing. Null, a non-string or an undefined name throws before
            // the switch.
            switch ((MC_TimerPageCmd)Enum.Parse(typeof(MC_TimerPageCmd), (string)parameter, true))
            {
                case MC_TimerPageCmd.OPEN:
                {
                    // The thread is built only on the first OPEN. After that, OPEN just signals
                    // mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    // Choosing TIMER as the shared mode also increments newTaskID, so a mode
                    // switch by itself counts as a change.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.TIMER;
                    newTaskID++;

                    IsEnabled = true;
                    break;
                }
                case MC_TimerPageCmd.CLOSE:
                {
                    // CLOSE resets mre only. Mode and settings are kept for the next OPEN.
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
            // With conn_index -1 no row is produced. The layout matches the horse row except byte
            // 3, which is 0x0A. For example, speed 600 is 0x0258, putting 0x58 in byte 4 and 0x02
            // in byte 5. Bytes 2, 6 and 7 are not written here.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                //0填8
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                //1填11
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                //3填10
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x0A;
                //4填speed1_low
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)TimerSpeed;
                //5填speed1_hi
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(TimerSpeed >> 8);
                //8填isCustomRGB
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                //9填r
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = TimerColor.Color.R;
                //10填g
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = TimerColor.Color.G;
                //11填b
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = TimerColor.Color.B;
                // The row is complete before writeAddr moves.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The wrap at 512 returns the index from 511 to 0, so old rows are overwritten in
                // turn.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

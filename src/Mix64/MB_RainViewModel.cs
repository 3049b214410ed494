/*
 * Backs the rain lighting page. Speed, a custom-color flag and an RGB color are kept in
 * NavigationViewModel.Instance.mixButtom.rain. Setters write straight into that shared record and
 * bump the newTaskID counter inherited from ViewModelBase. The color setter is ignored unless the
 * page is enabled. OPEN creates the page thread once, sets mre and MB_Mode, and enables the page;
 * CLOSE resets mre and disables it. PageThread_Proc packs mode, speed, flag and color into the
 * current row of the connection's 512-row send ring and moves to the next row.
 */
using System;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix64
{
    public class MB_RainViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily filled by the Instance getter. The Instance setter can swap or clear it.
        /// </summary>
        private static MB_RainViewModel MB_RainVM;
        public static MB_RainViewModel Instance
        {
            get
            {
                if (MB_RainVM == null)
                {
                    MB_RainVM = new MB_RainViewModel();
                }
                return MB_RainVM;
            }
            set { MB_RainVM = value; }
        }

        public int RainSpeed
        {
            set
            {
                // newTaskID changes only when the speed really changes. Casting to UInt16 keeps
                // just the low 16 bits of value.
                if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rain.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }

            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.speed1;
            }
        }

        public SolidColorBrush RainColor
        {
            set
            {
                // While IsEnabled is false, a new colour is dropped, not stored for later. This
                // applies before OPEN and after CLOSE. The setter bumps newTaskID only if some
                // channel differs.
                if (this.IsEnabled == true &&
                    (NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;
                    newTaskID++;
                }
            }

            get
            {
                // Each read returns a new brush built from the stored r, g and b.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r,
                                                            NavigationViewModel.Instance.mixButtom.rain.g,
                                                            NavigationViewModel.Instance.mixButtom.rain.b));
            }
        }

        /// <summary>
        /// 是否自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            set
            {
                // Stored and counted on every write, with no check for an unchanged flag.
                NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value;
                newTaskID++;
            }
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The page's load event is routed through the OPEN command.
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here. A parameter that is not a string throws on the cast.
            switch ((MB_RainPageCmd)Enum.Parse(typeof(MB_RainPageCmd), (string)parameter, true))
            {
                case MB_RainPageCmd.OPEN:
                    // Only the first OPEN builds the thread, because CLOSE does not reset tPage.
                    if (tPage == null)
                        this.PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.RAIN;
                    newTaskID = newTaskID + 1;
                    // The page is enabled only after MB_Mode and newTaskID are set. RainColor
                    // writes take effect from this point on.
                    this.IsEnabled = true;
                    break;
                case MB_RainPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, this pass leaves the send buffer alone.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0/*包传输方式*/] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1/*设备号*/] = 0x05;

                // The mode byte is the fixed RAIN value, independent of MB_Mode or mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2/*灯光模式*/] = (byte)MB_MODE_CMD.RAIN;
                // Speed is written low byte first. For example, 513 (0x0201) gives 0x01 at offset
                // 4 and 0x02 at offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4/*速度*/] = (byte)(RainSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RainSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8/*是否自定义颜色*/] = IsCustomRGB;

                // R, G and B go to offsets 9, 10 and 11. Each RainColor access rebuilds the brush
                // from the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9/*rgb*/] = RainColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10/*rgb*/] = RainColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11/*rgb*/] = RainColor.Color.B;

                // The row index advances and wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

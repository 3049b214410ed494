/*
 * Holds the breathing-effect settings for the SK108 mixed-circle lighting and turns them into one
 * output record each time the page thread calls PageThread_Proc. The three properties read and
 * write the shared NavigationViewModel.Instance.mixCircle.breath fields directly, so this class
 * keeps no copy of its own, and a change increments newTaskID. OPEN starts the page thread on
 * first use, sets mre, switches MC_Mode to BREATH and enables the page; CLOSE resets mre and
 * disables it. PageThread_Proc writes speed, custom-colour flag and RGB into the connected
 * device's send buffer and advances its write address.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK108
{
    public class MC_BreathViewModel : Helpers.ViewModelBase
    {
        #region 单例

        private static MC_BreathViewModel instance = (MC_BreathViewModel)null;

        /// <summary>
        /// Built on the first read. The public setter can replace it, and assigning null makes the
        /// next read build a new one.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (MC_BreathViewModel.instance == null)
                {
                    MC_BreathViewModel.instance = new MC_BreathViewModel();
                }
                return MC_BreathViewModel.instance;
            }
            set { MC_BreathViewModel.instance = value; }
        }
        #endregion

        #region 变量
        //速度
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.breath.speed1; }
            set
            {
                // Only a real change is stored and bumps newTaskID. The int is narrowed to ushort,
                // so 65536 is stored as 0 and 70000 as 4464, and the getter then returns the
                // narrowed value.
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        //颜色
        public SolidColorBrush BreathColor
        {
            // Each read builds a new brush from the stored r, g and b, so changing the returned
            // brush does not touch the shared fields.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b)); }
            set
            {
                // Compares channel by channel and stores all three only if at least one differs;
                // the incoming alpha is ignored.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        //自定义颜色
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB; }
            // There is no change check here, so assigning the same byte again still increments
            // newTaskID.
            set
            {
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region 命令
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" matches OPEN. A parameter that is not a string, or
            // that names no MC_BreathPageCmd member, throws before the switch.
            MC_BreathPageCmd mC_BreathPageCmd = (MC_BreathPageCmd)System.Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (mC_BreathPageCmd)
            {
                case MC_BreathPageCmd.OPEN:
                    // The page thread is created only on the first OPEN; later OPENs only set mre
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                // CLOSE leaves MC_Mode and the stored breath settings as they are.
                case MC_BreathPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region 线程
        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the slot at the current writeAddr with fixed bytes 8 and 11 at positions 0
                // and 1 and 3 at position 3. Positions 2, 6 and 7 are not written and keep what
                // the slot already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // Speed goes out low byte first over positions 4 and 5: 300 (0x012C) gives 0x2C,
                // then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ushort)this.BreathSpeed & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((ushort)this.BreathSpeed >> 8);

                // Positions 9 to 11 are read through BreathColor, which builds a separate brush
                // for each channel read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.BreathColor.Color.B;

                // The address moves only after every field of the slot is written. The modulo
                // wraps 511 back to 0, so the buffer is used as a 512-slot ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}

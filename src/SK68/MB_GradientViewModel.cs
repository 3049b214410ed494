/*
 * Binds the gradient speed of the mix button. While the page is open, it packs that speed into one
 * row of the current connection's send buffer each time PageThread_Proc runs. The speed lives in
 * NavigationViewModel.Instance.mixButtom.gradient, so it is shared and outlives this instance.
 * OPEN calls PageThreadInit once, sets mre, switches the mode to GRADIENT and enables the page;
 * CLOSE resets mre and disables it.
 */
using System;
using RenraDex.Keyboard.SK68;

namespace RenraDex.Keyboard.SK68
{
    public class MB_GradientViewModel : Helpers.ViewModelBase
    {
        private static MB_GradientViewModel _instance;
        /// <summary>
        /// Created on the first get; the setter can replace it without losing the stored speed.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_GradientViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        // 展开速度
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.gradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    // The int is cast to ushort, so out-of-range values wrap: 70000 is stored as
                    // 4464 and still differs from the next 70000, so each repeat bumps newTaskID
                    // again.
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_GradientPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string that names a MB_GradientPageCmd member, ignoring
            // case, or Enum.Parse throws.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true))
            {
                case MB_GradientPageCmd.OPEN:
                    // 开始线程
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT; //工作模式调整为展开
                    newTaskID++;
                    // 始终停真
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    // 使失能
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped while conn_index is -1. Column 2 copies mixButtom.mode rather than a
            // constant.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    0] = 0x08; //小键盘模式
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                 1] = 0x05; //参数模式
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                   2] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed goes low byte first: 300 (0x012C) gives 0x2C in column 3 and 0x01 in
                // column 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                    3] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                    4] = (byte)(GradientSpeed >> 8);
                // Advancing writeAddr commits the row; it wraps from 511 back to 0 in the 512-row
                // ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

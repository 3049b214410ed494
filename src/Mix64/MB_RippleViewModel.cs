/*
 * Backs the ripple lighting page, whose only setting is a speed kept in
 * NavigationViewModel.Instance.mixButtom.ripple. A lazily created shared instance exposes it.
 * PageCmd_Execute opens or closes the page. PageThread_Proc writes a mode-and-speed packet into
 * the current row of the connection's 512-row send ring. OPEN must come first: it creates the page
 * thread once, sets mre, stores RIPPLE in MB_Mode, bumps newTaskID and enables the page.
 */
using System;
using RenraDex.Helpers;


namespace RenraDex.Keyboard.Mix64
{
    public class MB_RippleViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first Instance get. Setting Instance to null forces a new object on the
        /// next get.
        /// </summary>
        private static MB_RippleViewModel MB_RippleVM;
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (MB_RippleVM == null)
                {
                    MB_RippleVM = new MB_RippleViewModel();
                }
                return MB_RippleVM;
            }
            set { MB_RippleVM = value; }
        }

        public int RippleSpeed
        {
            set
            {
                // A repeated value leaves newTaskID alone. The UInt16 cast keeps only the low 16
                // bits.
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }

            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load is treated as OPEN.
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. A non-string parameter throws before the switch.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // The thread is built once. CLOSE leaves tPage set, so it is reused on reopen.
                    if (tPage == null)
                        this.PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.RIPPLE;
                    newTaskID = newTaskID + 1;
                    this.IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
                    // CLOSE resets mre and disables the page, but keeps the thread object.
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped entirely while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0/*包传输方式*/] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1/*设备号*/] = 0x05;

                // The mode byte is taken from mixButtom.mode, not from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2/*灯光模式*/] = NavigationViewModel.Instance.mixButtom.mode;

                // Low byte at offset 4 and high byte at offset 5. For example, 1000 (0x03E8) gives
                // 0xE8 and 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4/*速度*/] = (byte)(RippleSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RippleSpeed >> 8);

                // Wrap-around: 511 + 1 becomes 512, which the remainder turns into 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

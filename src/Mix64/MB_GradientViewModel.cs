/*
 * Backs the gradient lighting page. A lazily created shared instance keeps its speed in
 * NavigationViewModel.Instance.mixButtom.gradient. PageCmd_Execute opens or closes the page, and
 * PageThread_Proc writes one packet with mode and speed bytes into the current connection's send
 * ring. OPEN must run before any packet is written, because it creates the page thread through
 * PageThreadInit(30), sets mre and MB_Mode, and enables the page. Speed changes and OPEN both bump
 * the newTaskID counter inherited from ViewModelBase.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mix64
{
    public class MB_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Stays null until the first Instance get creates the object. Setting Instance to null
        /// makes the next get build a fresh one.
        /// </summary>
        private static MB_GradientViewModel MB_GradientVM;
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (MB_GradientVM == null)
                {
                    MB_GradientVM = new MB_GradientViewModel();
                }
                return MB_GradientVM;
            }
            set { MB_GradientVM = value; }
        }

        public int GradientSpeed
        {
            set
            {
                // newTaskID moves only when the stored speed actually changes. The cast keeps the
                // low 16 bits, so 65536 is stored as 0.
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }

            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // A page load is handled exactly like an explicit OPEN command.
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" matches OPEN. A non-string parameter throws on the
            // cast instead of reaching default.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true))
            {
                case MB_GradientPageCmd.OPEN:
                    // Only the first OPEN creates the page thread. Later OPENs reuse it and just
                    // set mre again.
                    if (tPage == null)
                        this.PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.GRADIENT;
                    newTaskID = newTaskID + 1;
                    this.IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    // tPage is not cleared here, so the next OPEN skips PageThreadInit.
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is queued and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0/*包传输方式*/] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1/*设备号*/] = 0x05;

                // The mode byte comes from mixButtom.mode, not from the MB_Mode value stored on
                // OPEN.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2/*灯光模式*/] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed is stored low byte first. For example, 300 (0x012C) puts 0x2C at offset 4
                // and 0x01 at offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4/*速度*/] = (byte)(GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                // Advancing and then taking the remainder by 512 makes the rows a ring: after row
                // 511 the next packet goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Edits the ripple speed kept in NavigationViewModel.Instance.mixButtom.ripple, and writes it as
 * one row into the current connection's send buffer. RippleSpeed reads and writes that shared
 * state directly and advances newTaskID only when the value changes. OPEN sets up the page thread
 * once, sets mre, selects MB_MODE_CMD.RIPPLE and advances newTaskID. CLOSE only resets mre and
 * disables the page. PageThread_Proc packs mixButtom.mode and the speed into the row at writeAddr.
 */
namespace RenraDex.Keyboard.Pro17
{
    using System;

    public class MB_RippleViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Built on first read. Assigning null makes the next read create a new one.
        /// </summary>
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (MB_RippleViewModel._instance == null)
                {
                    MB_RippleViewModel._instance = new MB_RippleViewModel();
                }
                return MB_RippleViewModel._instance;
            }
            set => MB_RippleViewModel._instance = value;
        }

        public int RippleSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.ripple.speed1;
            set
            {
                // The int is compared before the cast to ushort, so values out of range are cut to
                // 16 bits: 70000 is stored as 4464 and -1 as 65535.
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Runs OPEN on load, which selects this mode and queues its row.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Names match without regard to case. A parameter that is not a string, or a name not
            // in MB_RipplePageCmd, throws.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // Only the first OPEN calls PageThreadInit; later ones find tPage set and just
                    // set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Without a connection (conn_index -1) no row is written and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Column 2 takes mixButtom.mode here, whereas the Normally page writes MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed goes low byte first: 300 (0x012C) puts 44 in column 3 and 1 in column
                // 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RippleSpeed >> 8);
                // Advancing after the last column keeps every column in one row; the modulo turns
                // 511 into 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private static MB_RippleViewModel _instance;
    }
}

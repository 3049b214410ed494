/*
 * Binds the GD64S wind lighting page to NavigationViewModel.Instance.mixButtom.wind.speed1 and
 * queues that speed for the connected device. WindSpeed has no storage of its own; it reads and
 * writes the shared field and increments newTaskID only on a real change. LoadedCmd routes to
 * PageCmd "OPEN", which creates the page thread once, sets mre, stores WIND in MB_Mode and enables
 * the page. CLOSE resets mre and disables the page.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GD64S
{
    public class MB_WindViewModel : ViewModelBase
    {
        private static MB_WindViewModel _Instance;
        public static MB_WindViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_WindViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// Casting to ushort wraps values outside 0 to 65535, for example -2 is stored as 65534.
        /// Because the check compares against the int, such a value is always treated as different.
        /// </summary>
        public int WindSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.wind.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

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
            // The parameter has to be a string naming a MB_WindPageCmd member, in any letter case,
            // or this line throws.
            switch ((MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true))
            {
                case MB_WindPageCmd.OPEN:
                    // tPage becomes non-null after the first OPEN, so the thread is never created
                    // twice.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MB_WindPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skips the whole write while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Offsets 0 and 1 take 0x08 and 5, and offset 2 takes the shared mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is split low byte first: 300 gives 44 at offset 3 and 1 at offset 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(WindSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(WindSpeed >> 8);
                // One row is used per call, and writeAddr wraps from 512 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

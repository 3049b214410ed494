/*
 * Binds the GD64S roll lighting page to NavigationViewModel.Instance.mixButtom.roll.speed1 and
 * pushes that speed into the connected device's send ring. The speed property has no storage of
 * its own; it reads and writes the shared record. LoadedCmd forwards to PageCmd "OPEN", which
 * creates the page thread once, sets mre, switches MB_Mode to ROLL, bumps newTaskID and enables
 * the page. CLOSE only resets mre and disables the page.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GD64S
{
    public class MB_RollViewModel : ViewModelBase
    {
        private static MB_RollViewModel _Instance;
        public static MB_RollViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_RollViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// Values outside 0 to 65535 wrap when cast to ushort, for example 65536 is stored as 0.
        /// The inequality test runs on the int, so such a value is seen as new each time.
        /// </summary>
        public int RollSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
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
            // A parameter that is not a string, or does not name a MB_RollPageCmd member ignoring
            // case, makes this line throw.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    // The page thread is started only on the first OPEN. Later OPENs reuse it and
                    // just set mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MB_RollPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the write entirely.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Offsets 0 and 1 always get 0x08 and 5, and offset 2 gets the shared
                // mixButtom.mode byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Low byte first: a speed of 1000 puts 232 at offset 3 and 3 at offset 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(RollSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(RollSpeed >> 8);
                // One row is used per call. The modulo turns 512 back into 0, so the ring has 512
                // rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Ties the roll lighting page to the roll speed kept in
 * NavigationViewModel.Instance.mixButtom.roll and writes it into the connected device's send
 * buffer. RollSpeed reads and writes that shared state directly. PageCmd_Execute switches the
 * shared mode to ROLL on OPEN, calls PageThreadInit only the first time, then calls Set or Reset
 * on mre. PageThread_Proc packs mode and speed into one row of a 512-row ring buffer.
 */
using RenraDex.Helpers;
using System;
using v = RenraDex.Resources.Languages.To_LanguageResources;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MB_RollViewModel : ViewModelBase
    {
        private static MB_RollViewModel instance;
        /// <summary>
        /// Built on first read if no instance exists; assigning replaces the shared one.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_RollViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        #region 数据属性以及其更新调用

        /// <summary>
        /// An int view of the stored ushort; the setter raises no change notification and
        /// increments newTaskID only when the value changes.
        /// </summary>
        public int RollSpeed
        {
            get {  return NavigationViewModel.Instance.mixButtom.roll.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    // Values outside 0 to 65535 are truncated to 16 bits: 65536 becomes 0, 70000
                    // becomes 4464.
                    NavigationViewModel.Instance.mixButtom.roll.speed1 =(ushort) value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(v.Message_PageInit);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matches the string parameter to a MB_RollPageCmd member without regard to case;
            // unknown names throw ArgumentException, and members other than OPEN and CLOSE fall to
            // default and do nothing.
            MB_RollPageCmd cmd = (MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_RollPageCmd.OPEN:
                    {
                        // Only the first OPEN calls PageThreadInit; once tPage is set, OPEN only
                        // calls mre.Set.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_RollPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            var dev = NavigationViewModel.Instance.conn_index;
            if (dev != -1)
            {
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 1] = 5;

                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Low byte first: a speed of 513 (0x0201) writes 1 to byte 3 and 2 to byte 4.
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 3] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 4] = (byte)(RollSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr++;
                // The index wraps from 511 back to 0, reusing the 512 rows as a ring; nothing is
                // written and the index stays put while conn_index is -1.
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}

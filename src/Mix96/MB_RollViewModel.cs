/*
 * Holds the roll effect's speed and direction and queues them for the connected device. RollSpeed
 * and Dir read and write NavigationViewModel.Instance.mixButtom.roll, and a change bumps
 * newTaskID. OPEN starts the page thread if tPage is null, sets mre, selects ROLL as MB_Mode and
 * enables the page, and CLOSE resets mre and disables it. PageThread_Proc writes bytes 0 and 1,
 * mixButtom.mode, the direction and the speed into the current slot of the send ring and then
 * advances it.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.Mix96
{
    public class MB_RollViewModel : Helpers.ViewModelBase
    {
        private static MB_RollViewModel _Instance;
        /// <summary>
        /// Shared instance, built on first read; setting null causes a rebuild on the next read.
        /// </summary>
        public static MB_RollViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_RollViewModel(); return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>
        /// Stored as ushort by truncation: -1 becomes 65535; a set of the same value does not bump
        /// newTaskID.
        /// </summary>
        public int RollSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.speed1; }
            set { if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value) { NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value; newTaskID++; } }
        }

        public byte Dir
        {
            // Reads and writes the roll's own dir field.
            get { return NavigationViewModel.Instance.mixButtom.roll.dir; }
            // Bumps newTaskID on every set, with no check for an unchanged value.
            set { NavigationViewModel.Instance.mixButtom.roll.dir = value; newTaskID++; }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading reuses the OPEN command.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; an unknown name throws and the parameter must be a string.
            switch ((MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true))
            {
                case MB_RollPageCmd.OPEN:
                    // Reopening does not start a second thread.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    // CLOSE keeps the roll values and MB_Mode.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No record and no index advance without a connection (conn_index of -1).
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is taken from mixButtom.mode; bytes 6 to 11 are left as the slot had
                // them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Low byte, then high byte: speed 258 gives 2 then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RollSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Slot index stays in 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

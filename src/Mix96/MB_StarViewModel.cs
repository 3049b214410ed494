/*
 * Holds the star effect's speed and count and queues them for the connected device. StarSpeed maps
 * to mixButtom.star.speed1 and StarCnt to speed2, both through NavigationViewModel.Instance, and
 * each change bumps newTaskID. OPEN starts the page thread when tPage is null, sets mre, selects
 * STAR as MB_Mode and enables the page, while CLOSE resets mre and disables it. PageThread_Proc
 * writes the header bytes, mixButtom.mode and both 16-bit values into the current send slot and
 * advances the ring.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.Mix96
{
    public class MB_StarViewModel : Helpers.ViewModelBase
    {
        private static MB_StarViewModel _Instance;
        /// <summary>
        /// Lazy shared instance; assigning null causes a new one to be built on the next read.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_StarViewModel(); return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>
        /// Narrowed to ushort when stored (70000 becomes 4464); unchanged values do not bump
        /// newTaskID.
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed1; }
            set { if (NavigationViewModel.Instance.mixButtom.star.speed1 != value) { NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value; newTaskID++; } }
        }

        /// <summary>
        /// Shares speed1's storage format but lives in speed2, so it is sent in bytes 6 and 7.
        /// </summary>
        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed2; }
            set { if (NavigationViewModel.Instance.mixButtom.star.speed2 != value) { NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value; newTaskID++; } }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load goes through OPEN.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; names outside MB_StarPageCmd throw.
            switch ((MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true))
            {
                case MB_StarPageCmd.OPEN:
                    // The thread is created only on the first open.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
                    // CLOSE does not change MB_Mode or the stored star values.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // While conn_index is -1 nothing is written and the ring does not advance.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is mixButtom.mode; byte 3 and bytes 8 to 11 keep the slot's older
                // contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed low byte then high byte: 300 gives 44 and 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                // The count uses the same little-endian split: 20 gives 20 and 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // After slot 511 the next record goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

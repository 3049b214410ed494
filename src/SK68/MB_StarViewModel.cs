/*
 * Drives the star lighting page, which has two settings: a speed in mixButtom.star.speed1 and a
 * count in mixButtom.star.speed2, both held in NavigationViewModel's shared state. Open selects
 * the STAR mode, creates the page thread once and sets mre, while Close only resets mre.
 * PageThread_Proc packs the mode, the speed and the count into the next row of the connected
 * device's send buffer, each number split into low and high bytes, and moves the write index on
 * around 512 rows.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;

    using System.Windows;

    using Helpers;

    public class MB_StarViewModel : ViewModelBase
    {
        private static MB_StarViewModel _instance = null;
        /// <summary>
        /// Lazily created shared instance that can be replaced through the setter.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_StarViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Stored as a ushort, so the setter wraps out-of-range values, for example 70000 becomes
        /// 4464. newTaskID is bumped only when the value actually changes, and no change
        /// notification is raised.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Backed by speed2 of the star settings rather than a field of its own. The same ushort
        /// wrap and change-only bump apply as for StarSpeed.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load is handled as an "Open" command.
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return (true);
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "Open" matches OPEN. A name that matches no member
            // throws.
            MB_StarPageCmd cmd = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_StarPageCmd.OPEN:
                    // The thread is created only the first time; later Opens reuse it and just set
                    // mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.STAR;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
                    // Close leaves the thread and both stored settings untouched.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 takes mixButtom.mode, not the MB_Mode assigned on Open.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Bytes 3 and 4 carry the speed low byte first: 300 (0x012C) is sent as 44 then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                // Bytes 5 and 6 carry the count in the same order, so a count of 20 gives 20 then
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The index moves only after the whole row is filled, and it wraps from 511 back
                // to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

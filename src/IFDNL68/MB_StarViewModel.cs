/*
 * Ties the star lighting page to the two values kept in
 * NavigationViewModel.Instance.mixButtom.star, a speed in speed1 and a count in speed2, and writes
 * both into the connected device's send buffer. The properties read and write that shared state
 * directly. PageCmd_Execute selects the STAR mode on OPEN, calls PageThreadInit the first time,
 * and then calls Set or Reset on mre. PageThread_Proc packs mode, speed and count into one row of
 * a 512-row ring buffer.
 */
using RenraDex.Helpers;
using System;
using v = RenraDex.Resources.Languages.To_LanguageResources;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MB_StarViewModel : ViewModelBase
    {
        private static MB_StarViewModel instance;
        /// <summary>
        /// Created on first read if none exists; the setter replaces the shared instance.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_StarViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        #region 数据属性以及其更新调用

        /// <summary>
        /// An int view of speed1; the setter raises no change notification and increments newTaskID
        /// only when the value differs.
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    // The cast keeps the low 16 bits, so 70000 is stored as 4464 and -1 as 65535.
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Backed by speed2, not by a separate count field; it is truncated to 16 bits like
        /// StarSpeed and increments newTaskID only on change.
        /// </summary>
        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mixButtom.star.speed2; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 =(ushort) value;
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
            // The string parameter is parsed to a MB_StarPageCmd member without regard to case; an
            // unknown name throws ArgumentException.
            MB_StarPageCmd cmd = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_StarPageCmd.OPEN:
                    {
                        // PageThreadInit runs only while tPage is null; every later OPEN only
                        // calls mre.Set.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_StarPageCmd.CLOSE:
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
                // Both values go out low byte first: speed 300 gives 44 and 1 in bytes 3 and 4,
                // and count 5 gives 5 and 0 in bytes 5 and 6.
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 3] = (byte)(StarSpeed);
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 5] = (byte)(StarCnt);
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);

                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps from 511 to 0, so the 512 rows are reused as a ring; with
                // conn_index at -1 nothing is written and writeAddr stays put.
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}

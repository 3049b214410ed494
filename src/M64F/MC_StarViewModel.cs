/*
 * Binds the star effect's speed to NavigationViewModel.Instance.mixCircle.star; there is no colour
 * or flag for this effect. A speed change increments newTaskID. OPEN makes star the current
 * MC_Mode and sets up the page thread once. PageThread_Proc writes the speed into one row of the
 * selected connection's send buffer.
 */
using RenraDex;
using RenraDex.Helpers;
using RenraDex.Keyboard.M64F;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Management;
using System.Windows.Controls;
using System.Windows.Input;


namespace RenraDex.Keyboard.M64F
{
  public  class MC_StarViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily created on the first Instance read without a lock; the setter can replace it, and
        /// null leads to a new one on the next read.
        /// </summary>
        private static MC_StarViewModel instance;

        public static MC_StarViewModel Instance
        {
            get
            {

                if (instance == null)
                {
                    instance = new MC_StarViewModel();
                }
                return instance;
            }
            set
            {
               instance = value;
            }
        }

        public int StarSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.star.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    // The ushort cast wraps, so -2 is stored as 65534, and repeating -2 still
                    // differs from the stored value and increments newTaskID.
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;


                    newTaskID++;
                }

            }
        }

        ///////////页面命令////////////////////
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
            // Parsing ignores case. Unknown names throw ArgumentException, null throws
            // ArgumentNullException, and non-string parameters fail at the cast.
            MC_StarPageCmd para_enum = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (para_enum)
            {
                case MC_StarPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null.
                    if (tPage == null)
                    {

                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                    newTaskID++;


                    IsEnabled = true;
                    break;
                case MC_StarPageCmd.CLOSE:
                    // CLOSE does not change MC_Mode or the stored speed.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing happens while conn_index is -1. The row at writeAddr gets 0x08, 11 and 6 at
            // bytes 0, 1 and 3, and the speed at bytes 4–5, low byte first. Byte 2 and bytes 6
            // onward keep their earlier contents.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                // Speed 513 gives 1 here and 2 in byte 5, since 513 = 2 × 256 + 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);

                // The row index advances after the row is filled and wraps modulo 512, so 511
                // returns to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}

/*
 * Keeps the gradient speed in the shared NavigationViewModel.Instance.mixButtom.gradient record
 * and packs it into one output report each time PageThread_Proc runs. GradientSpeed reads and
 * writes that record directly and increments the inherited newTaskID counter when the value
 * changes. OPEN starts the page thread once, sets mre, selects the gradient mode and enables the
 * page; CLOSE resets mre and disables it.
 */
using RenraDex.Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MB_GradientViewModel : ViewModelBase
    {
        private static MB_GradientViewModel instance = null;
        /// <summary>
        /// Created on the first read and cached; the setter replaces the cached object.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_GradientViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    // The cast keeps only the low 16 bits of the int, and newTaskID is bumped only
                    // when the stored value differs.
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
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
            // Enum.Parse ignores case and throws on a parameter that is not a string or a name
            // outside MB_GradientPageCmd.
            MB_GradientPageCmd par = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);
            switch (par)
            {
                case MB_GradientPageCmd.OPEN:
                    {

                        // The page thread is created on the first OPEN only; later OPENs just set
                        // mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_GradientPageCmd.CLOSE:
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
            // When conn_index is -1 nothing is written, because each line below indexes
            // fastConnList with it.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 comes from mixButtom.mode, as on the EQ page, whereas the breath page
                // writes a constant there. Only bytes 0 to 4 of the row are written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is written little-endian. For example, 300 is 0x012C, so byte 3 gets
                // 0x2C and byte 4 gets 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(this.GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.GradientSpeed >> 8);
                // writeAddr advances once per complete row and wraps at 512, so the write after
                // slot 511 goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

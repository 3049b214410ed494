/*
 * Drives the gradient lighting page, whose only setting is a speed kept in
 * NavigationViewModel.Instance.mixButtom.gradient. Loading the page or sending OPEN creates the
 * page thread once, calls mre.Set, selects GRADIENT as MB_Mode and enables editing; CLOSE calls
 * mre.Reset and disables editing. PageThread_Proc writes the header bytes, the shared mode byte
 * and the speed into one row of the device send buffer, then advances the ring index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.IFD68
{
    public class MB_GradientViewModel : ViewModelBase
    {
        static MB_GradientViewModel _instance;
        /// <summary>
        /// Built on the first read; assigning null makes the next read build a new instance.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_GradientViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }

        }
        /// <summary>
        /// Exposed as int but stored in the 16-bit speed1 field, so only the low 16 bits are kept;
        /// 70000 is stored as 4464. newTaskID is incremented only when the stored value differs
        /// from the incoming int.
        /// </summary>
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
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (UInt16)value;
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
            // The parameter is parsed without regard to case; an unknown name makes Enum.Parse
            // throw, and a non-string parameter fails the cast.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true))
            {
                case MB_GradientPageCmd.OPEN:
                    // The thread is created only while tPage is null, so reopening the page only
                    // calls mre.Set again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and the ring index stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 takes the shared mixButtom.mode. Bytes 3 and 4 carry GradientSpeed low
                // byte first, so 300 becomes 44, then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(GradientSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);
                // Wraps the write index within 512 rows, so an index of 511 returns to 0 after
                // this row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Exposes the gradient speed stored in NavigationViewModel.Instance.mixButtom.gradient to the view
 * and packs it into rows for the connected device. GradientSpeed reads and writes the shared field
 * directly and increments newTaskID on a real change. In PageCmd_Execute, OPEN calls
 * PageThreadInit once, signals mre, selects the GRADIENT mode and enables the page. CLOSE resets
 * mre and disables the page. PageThread_Proc writes bytes 0 to 4 of one row per call and advances
 * the 512-row ring.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.SK108;
using System;

namespace RenraDex.Keyboard.SK108
{
    public class MB_GradientViewModel : ViewModelBase
    {
        #region Static
        /// <summary>
        /// Created lazily on the first read of Instance. The setter can replace it, and later reads
        /// then return the replacement.
        /// </summary>
        private static MB_GradientViewModel _instance;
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
        #endregion        

        #region Property
        /// <summary>
        /// The int is cast to ushort when stored, so out-of-range values wrap; for example, -1 is
        /// stored as 65535. newTaskID increments only when the incoming value differs from the
        /// stored one.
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
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region Command
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(((int)MB_BreathPageCmd.OPEN).ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter fails the cast. A string that is
            // neither a member name nor a number makes Enum.Parse throw.
            MB_GradientPageCmd cmd = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_GradientPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so any later OPEN only signals
                    // mre again.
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
        #endregion


        #region Method
        /// <summary>
        /// Nothing is written while conn_index is -1. Byte 2 is mixButtom.mode. The speed is
        /// written little-endian: 500 (0x01F4) gives 0xF4 in byte 3 and 0x01 in byte 4.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Modulo 512 wraps writeAddr from 511 back to 0, so the next call overwrites row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }


}

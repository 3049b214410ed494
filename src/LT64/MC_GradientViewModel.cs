/*
 * Keeps the gradient speed in mixCircle.gradient on NavigationViewModel.Instance and queues it for
 * the selected device. GradientSpeed's setter writes to the shared object and increments newTaskID
 * on change. OPEN creates the page thread if tPage is null, calls mre.Set, sets MC_Mode to
 * GRADIENT and enables the page; CLOSE calls mre.Reset and disables it. PageThread_Proc copies the
 * current MC_Mode into byte 3 of each report instead of a fixed code.
 */
using Helpers;
using System;

using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace RenraDex.Keyboard.LT64
{
    public class MC_GradientViewModel : ViewModelBase
    {
        private static MC_GradientViewModel _instance;

        /// <summary>
        /// Lazily creates the shared instance; assigning null forces a new one on the next read.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_GradientViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The setter's ushort cast wraps negatives, so -2 is stored as 65534; setting the same
        /// value skips newTaskID.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }


 

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_GradientPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive; an unrecognised command name throws.
            MC_GradientPageCmd cmd = (MC_GradientPageCmd)System.Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_GradientPageCmd.OPEN:
                    // The thread is made only on the first OPEN and reused afterwards.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MC_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;

                    break;
            }
        }

        /// <summary>
        /// 页面线程执行函数
        /// </summary>
        public override void PageThread_Proc()
        {
            // Nothing happens while conn_index is -1. Byte 2 and bytes 6 onward are not written
            // here.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                // Byte 3 is whatever MC_Mode holds when this runs, truncated to a byte, not a
                // constant; if another page has since changed MC_Mode, that value is sent.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                // Speed 200 (0x00C8) writes 0xC8, then 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps the row index from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}

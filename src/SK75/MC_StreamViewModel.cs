/*
 * Exposes the stream speed from NavigationViewModel.Instance.mixCircle.stream as a bindable
 * property and queues it as one send-buffer row for the connected device. The setter writes
 * directly into the shared mixCircle structure and increments newTaskID on change. OPEN creates
 * the page thread once, sets mre and makes STREAM the current MC_Mode, and CLOSE resets mre and
 * disables the page. PageThread_Proc writes only the mode value and speed.
 */
using System;

using RenraDex.Keyboard.SK75;
using Helpers;

namespace RenraDex.Keyboard.SK75
{
    public class MC_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance, replaceable through the setter.
        /// </summary>
        static MC_StreamViewModel instance;
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_StreamViewModel();
                }
                return MC_StreamViewModel.instance;
            }
            set { instance = value; }
        }

        public int StreamSpeed
        {
            // Stored as a ushort, so the setter's cast wraps out-of-range ints, e.g. 70000 becomes
            // 4464. The comparison uses the uncast value.
            get { return NavigationViewModel.Instance.mixCircle.stream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Works in lowercase because PageCmd_Execute parses with ignoreCase true.
            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse throws on a name outside MC_StreamPageCmd, and the cast throws when the
            // parameter is not a string.
            switch ((MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true))
            {
                case MC_StreamPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the thread; after a CLOSE, reopening just
                        // sets mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_StreamPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Column 3 holds 5 for this page. Speed 1000 (0x03E8) puts 232 in column 4 and 3
                // in column 5. The whole row is skipped while conn_index is -1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advances to the next row and wraps modulo 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Exposes the star speed from NavigationViewModel.Instance.mixCircle.star as a bindable property
 * and queues it as one send-buffer row for the connected device. The setter writes into the shared
 * mixCircle structure and increments newTaskID. Opening the page creates the page thread once,
 * sets mre and selects STAR as MC_Mode. PageThread_Proc writes speed only, with no colour bytes.
 */
using System;

using RenraDex.Keyboard.SK75;
using Helpers;

namespace RenraDex.Keyboard.SK75
{
    public class MC_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance, replaceable through the setter.
        /// </summary>
        static MC_StarViewModel instance;
        public static MC_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_StarViewModel();
                }
                return MC_StarViewModel.instance;
            }
            set { instance = value; }
        }

        public int StarSpeed
        {
            // The value is held as a ushort. The setter casts, so 65536 is stored as 0, and it
            // increments newTaskID only when the int differs from the stored value.
            get { return NavigationViewModel.Instance.mixCircle.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Lowercase "open" works because the parse below ignores case.
            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse throws on a name outside MC_StarPageCmd, and the cast throws on a
            // non-string parameter.
            switch ((MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true))
            {
                case MC_StarPageCmd.OPEN:
                    {
                        // Created only on the first OPEN; CLOSE resets mre but keeps tPage.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_StarPageCmd.CLOSE:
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
                // Column 3 holds 6 for this page. Speed goes low byte first into columns 4 and 5,
                // so 513 (0x0201) gives 1 and 2. Nothing is written when conn_index is -1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 6;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                // Advances to the next row, with 511 wrapping to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

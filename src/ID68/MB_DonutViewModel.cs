/*
 * Keeps the keyboard's donut lighting settings and queues them for the connected device. Its
 * properties have no fields of their own: they read and write the donut record in
 * NavigationViewModel.Instance.mixButtom, and a change increments newTaskID. OPEN starts the page
 * thread once, sets mre, sets MB_Mode and enables the page, and CLOSE resets mre and disables it.
 * PageThread_Proc copies the speed, the custom-RGB flag and the colour into the next row of the
 * active connection's send buffer.
 */
using RenraDex.Helpers;
using System.Windows.Media;
using System.Windows;
using System.Web;

namespace RenraDex.Keyboard.ID68
{
    public class MB_DonutViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read. The setter replaces the shared instance, and assigning
        /// null makes the next read build a new one.
        /// </summary>
        private static MB_DonutViewModel instance;
        public static MB_DonutViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_DonutViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// The setter casts to ushort, so a value above 65535 wraps: 70000 is stored as 4464.
        /// </summary>
        public int DonutSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored r, g and b, so brushes returned earlier
        /// don't follow later changes. Writes are dropped while IsEnabled is false, and that stays
        /// so until OPEN runs. The colour is stored, and newTaskID incremented, only when at least
        /// one of the three channels differs. Alpha is not stored.
        /// </summary>
        public SolidColorBrush DonutColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r,
                    NavigationViewModel.Instance.mixButtom.donut.g, NavigationViewModel.Instance.mixButtom.donut.b));
            }
            set
            {
                if ((IsEnabled == false))
                {
                    return;
                }

                if ((NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R)
                    || (NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.donut.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.donut.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.donut.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one increments newTaskID on every assignment, even when
        /// the value is already stored.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                newTaskID++;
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
            // The parameter must be a string naming an MB_DonutPageCmd member. Case is ignored, so
            // "open" works, and an unknown name makes Enum.Parse throw.
            switch ((MB_DonutPageCmd)System.Enum.Parse(typeof(MB_DonutPageCmd), (string)parameter, true))
            {
                case MB_DonutPageCmd.OPEN:
                    {
                        // The page thread is created only on the first open; later opens just set
                        // mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // 0x13 is 19, the same value PageThread_Proc writes into byte 2 of each
                        // row.
                        NavigationViewModel.Instance.MB_Mode = 0x13;

                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_DonutPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills the row at writeAddr: the speed
        /// goes little-endian into bytes 4 and 5 (300 gives 44 and 1), and the flag and R, G and B
        /// go into bytes 8 to 11. Bytes 3, 6 and 7 keep whatever the row held.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                int offset = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 1] = 0x5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 2] = 19;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 4] = (byte)(DonutSpeed & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 5] = (byte)((DonutSpeed >> 8) & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 9] = DonutColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 10] = DonutColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[offset, 11] = DonutColor.Color.B;
                // Wrapping modulo 512 turns the buffer into a ring: after row 511 the next write
                // goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

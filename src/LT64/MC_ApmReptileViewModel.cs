/*
 * Keeps the apm_reptile speed, colour and custom-colour flag in the shared mixCircle settings of
 * NavigationViewModel.Instance and queues them for the connected device. Setters write straight
 * into that shared object and increment newTaskID on change. OPEN starts the page thread once,
 * sets MC_Mode to APM_REPTILE and enables the page; CLOSE calls mre.Reset and disables it.
 * PageThread_Proc packs the current values into the next row of the active connection's 512-row
 * send ring.
 */
using Helpers;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenraDex.Keyboard.LT64
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        private static MC_ApmReptileViewModel _instance;

        /// <summary>
        /// Lazily creates the single shared instance on first read; assigning null makes the next
        /// read build a new one.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmReptileViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The setter keeps only the low 16 bits, so 70000 is stored as 4464. It increments
        /// newTaskID only when the stored value differs.
        /// </summary>
        public int ApmReptileSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new opaque brush from the stored bytes; the setter ignores alpha and
        /// increments newTaskID only if some channel changed.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R
                      || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G
                      || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            }

            // Increments newTaskID on every assignment, even when the flag is unchanged.
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }



        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_ApmReptilePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Enum.Parse ignores case here, so "open" matches OPEN; an unknown name throws.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            MC_ApmReptilePageCmd cmd = (MC_ApmReptilePageCmd)System.Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // The page thread is created only once; after a CLOSE, a later OPEN reuses it
                    // and just calls mre.Set again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                    // Incremented even when no setting changed, so reopening the page marks the
                    // current settings as new.
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MC_ApmReptilePageCmd.CLOSE:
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
            // A conn_index of -1 means no connection, and nothing is queued. Otherwise one report
            // fills row writeAddr: fixed bytes 0x08 and 0x0b, this mode's code 0x09 in byte 3, and
            // bytes 2, 6 and 7 left as the row already held them.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x09;
                // Speed goes low byte first: 300 (0x012C) gives byte 4 = 0x2C and byte 5 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // ApmReptileColor builds a fresh brush on each of these three reads.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps at 512: after row 511 the next report goes to row 0, so the rows form a
                // ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}

/*
 * Binds the wind lighting settings in NavigationViewModel.Instance.mixButtom.wind to the page and
 * queues them for the active device. Setters write into mixButtom.wind and increment the inherited
 * newTaskID counter. WindSpeed and WindColor do so only on a change, while Dir does so on every
 * assignment. OPEN creates the page thread once, sets mre, selects WIND as the mode and enables
 * the page, and CLOSE resets mre and disables it. PageThread_Proc packs mode, direction, speed and
 * color into the next sendBuf row.
 */
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MB_WindViewModel : ViewModelBase
    {
        private static MB_WindViewModel _instance;

        /// <summary>
        /// Lazily created on first read; assigning null causes a new one to be built on the next
        /// read.
        /// </summary>
        public static MB_WindViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_WindViewModel();
                }
                return MB_WindViewModel._instance;
            }
            set
            {
                MB_WindViewModel._instance = value;
            }
        }

        /// <summary>
        /// The ushort cast wraps, so 70000 is stored as 4464; newTaskID moves only if the int
        /// differs from speed1.
        /// </summary>
        public int WindSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.speed1;
            }
            set
            {
                if (
                    NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// No change test here, so setting the current direction still increments newTaskID.
        /// </summary>
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.dir;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wind.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// A fresh brush is built from r, g and b on each get. Sets are ignored while the page is
        /// disabled, and alpha is never kept.
        /// </summary>
        public SolidColorBrush WindColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wind.r, NavigationViewModel.Instance.mixButtom.wind.g, NavigationViewModel.Instance.mixButtom.wind.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.wind.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wind.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wind.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wind.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wind.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wind.b = value.Color.B;
                        newTaskID++;
                    }

                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load goes through the same PageCmd path as an explicit OPEN.
            this.PageCmd.Execute(MB_WindPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; an unknown name throws, and a non-string parameter fails the
            // cast.
            var viewCmd = (MB_WindPageCmd)System.Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true);
            switch (viewCmd)
            {
                case MB_WindPageCmd.OPEN:
                    {
                        // The thread is created only while tPage is null, so later OPENs reuse it.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        // WIND is selected before IsEnabled turns true, and WindColor sets only
                        // apply from then on.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                        newTaskID++;
                        this.IsEnabled = true;
                        break;
                    }
                case MB_WindPageCmd.CLOSE:
                    {
                        // CLOSE does not touch MB_Mode or the stored wind values.
                        mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped entirely when conn_index is -1, so writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Direction goes in cell 3; cells 6, 7 and 8 are not written and keep the row's
                // previous contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;

                // Low byte first: 300 becomes 44 in cell 4 and 1 in cell 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WindSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WindColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WindColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WindColor.Color.B;

                // writeAddr wraps at 512, so after row 511 the next write lands in row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

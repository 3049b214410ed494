/*
 * Ties the bump mode's speed, colour and custom-colour flag to mixCircle.bump on
 * NavigationViewModel.Instance and emits them as reports for the selected device. Any setter that
 * alters a stored value increments newTaskID. PageCmd drives the page: OPEN makes the page thread
 * if tPage is null, calls mre.Set, selects BUMP as MC_Mode and enables the page; CLOSE calls
 * mre.Reset and disables it. PageThread_Proc fills one row of the connection's send buffer and
 * steps the write index, wrapping at 512.
 */
using Helpers;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenraDex.Keyboard.LT64
{
    public class MC_BumpViewModel : ViewModelBase
    {
        private static MC_BumpViewModel _instance;

        /// <summary>
        /// A single shared instance, made on first read; assigning a value replaces it for all
        /// later reads.
        /// </summary>
        public static MC_BumpViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BumpViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The ushort cast keeps the low 16 bits, so 131072 becomes 0; newTaskID changes only on a
        /// different value.
        /// </summary>
        public int BumpSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.bump.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixCircle.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.bump.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every get allocates a new brush with full alpha. The set copies R, G and B when any of
        /// them differs and drops alpha.
        /// </summary>
        public SolidColorBrush BumpColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.bump.r, NavigationViewModel.Instance.mixCircle.bump.g, NavigationViewModel.Instance.mixCircle.bump.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.bump.r != value.Color.R
                      || NavigationViewModel.Instance.mixCircle.bump.g != value.Color.G
                      || NavigationViewModel.Instance.mixCircle.bump.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.bump.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.bump.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.bump.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.bump.isCustomRGB;
            }

            // Always increments newTaskID, with no check for an unchanged value.
            set
            {
                NavigationViewModel.Instance.mixCircle.bump.isCustomRGB = value;
                newTaskID++;
            }
        }



        /// <summary>
        /// Loading sends the OPEN name through PageCmd, so it follows the same parse as a command
        /// from the view.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_BumpPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matches names ignoring case; any name outside MC_BumpPageCmd throws from Enum.Parse.
            MC_BumpPageCmd cmd = (MC_BumpPageCmd)System.Enum.Parse(typeof(MC_BumpPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_BumpPageCmd.OPEN:
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BUMP;
                    // Incremented even when unchanged, so the reopened page's settings count as
                    // new.
                    newTaskID++;
                    IsEnabled = true;

                    break;

                case MC_BumpPageCmd.CLOSE:
                    // tPage is kept, so reopening skips PageThreadInit.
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
            // Skipped when conn_index is -1. Bytes 0, 1 and 3 get 0x08, 0x0b and this mode's code
            // 0x0b; bytes 2, 6 and 7 keep what the row held.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x0b;
                // Low byte first: speed 4660 (0x1234) writes 0x34, then 0x12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // BumpColor is rebuilt as a new brush for each channel read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // After row 511 the index returns to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}

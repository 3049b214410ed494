/*
 * Exposes the star lighting settings stored in NavigationViewModel.Instance.mixButtom.star as
 * bindable properties and copies them into the active connection's send buffer. Setters write
 * straight into mixButtom.star and increment the inherited newTaskID counter when a value changes.
 * The OPEN page command starts the page thread once, sets mre, selects STAR as the mode and
 * enables the page; CLOSE resets mre and disables the page. PageThread_Proc packs mode, speed,
 * count and color into the next row of sendBuf.
 */
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MB_StarViewModel : ViewModelBase
    {
        private static MB_StarViewModel _instance;

        /// <summary>
        /// Created on the first get; assigning null makes the next get build a new instance, and
        /// any other assigned object replaces the shared one for all callers.
        /// </summary>
        public static MB_StarViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_StarViewModel();
                }
                return MB_StarViewModel._instance;
            }
            set
            {
                MB_StarViewModel._instance = value;
            }
        }

        /// <summary>
        /// The setter casts to ushort, so out-of-range input wraps: 70000 is stored as 4464 and -1
        /// as 65535. newTaskID moves only when the incoming int differs from speed1.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                if (
                    NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// Backed by speed2; PageThread_Proc sends it in cells 6 and 7. Same ushort wrap and change
        /// test as StarSpeed.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each get builds a new brush from the stored r, g and b. Sets are ignored while IsEnabled
        /// is false, alpha is never stored, and newTaskID moves only if a channel differs.
        /// </summary>
        public SolidColorBrush StarColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.star.r, NavigationViewModel.Instance.mixButtom.star.g, NavigationViewModel.Instance.mixButtom.star.b));
            }
            set
            {
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.star.r != value.Color.R || NavigationViewModel.Instance.mixButtom.star.g != value.Color.G || NavigationViewModel.Instance.mixButtom.star.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.star.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.star.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.star.b = value.Color.B;
                        newTaskID++;
                    }

                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load goes through PageCmd with the OPEN name, the same path as an explicit
            // OPEN.
            this.PageCmd.Execute(MB_StarPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a non-string parameter fails the cast, and a name missing from
            // MB_StarPageCmd makes Enum.Parse throw.
            var viewCmd = (MB_StarPageCmd)System.Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (viewCmd)
            {
                case MB_StarPageCmd.OPEN:
                    {
                        // The page thread is created only while tPage is null, so reopening reuses
                        // it.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        // IsEnabled turns true only after the mode switch, so StarColor sets made
                        // before this point are dropped.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                        newTaskID++;
                        this.IsEnabled = true;
                        break;
                    }
                case MB_StarPageCmd.CLOSE:
                    {
                        mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // With no active connection (conn_index -1), nothing is written and writeAddr stays
            // put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // One row of the two-dimensional data array is filled at index writeAddr; cells 3
                // and 8 are not written here and keep whatever the row held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Low byte first: a speed of 300 writes 44 to cell 4 and 1 to cell 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(StarCnt >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = StarColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = StarColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = StarColor.Color.B;

                // The buffer is a ring of 512 rows: after row 511, writeAddr becomes 512 and wraps
                // to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

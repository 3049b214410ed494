/*
 * Edits the colour and custom-RGB byte kept in NavigationViewModel.Instance.mixButtom.normally,
 * and writes them as one row into the send buffer of the current connection. The class stores no
 * settings of its own. Every property reads and writes the shared mixButtom state, and setters
 * that store something advance newTaskID. OPEN sets up the page thread once, sets mre and selects
 * MB_MODE_CMD.NORMALLY. PageThread_Proc then copies the mode, flag and colour into the buffer row
 * at writeAddr.
 */
namespace RenraDex.Keyboard.Pro17
{
    using System;
    using System.Windows.Media;

    public class MB_NormallyViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on first read. The setter can swap in another instance, and assigning null makes
        /// the next read build a fresh one.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (MB_NormallyViewModel._instance == null)
                {
                    MB_NormallyViewModel._instance = new MB_NormallyViewModel();
                }
                return MB_NormallyViewModel._instance;
            }
            set => MB_NormallyViewModel._instance = value;
        }

        public System.Windows.Media.SolidColorBrush NormallyColor
        {
            // Builds a new opaque brush from the three stored bytes on every read, so changing the
            // returned brush leaves the stored colour alone; only assigning the property changes
            // it.
            get => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            set
            {
                // Only R, G and B are compared, so a brush that differs only in alpha stores
                // nothing and raises nothing.
                if ((NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R)
                    || (NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    // IsCustomRGB and the speed setters of the other pages raise no such
                    // notification.
                    OnPropertyChanged("NormallyColor");
                }
            }
        }

        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            set
            {
                // Stores the value and advances newTaskID even when it is unchanged, unlike the
                // NormallyColor setter.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Runs OPEN on load, which selects this mode and queues its row.
        /// </summary>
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
            // The parameter must be a string and case is ignored, so "open" works. A name not in
            // MB_NormallyPageCmd makes Enum.Parse throw.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so a later OPEN reuses what
                    // the first one set up.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // CLOSE resets mre and disables the page but leaves MB_Mode and newTaskID as they
                // were.
                case MB_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Columns 0 and 1 get the fixed values 8 and 5, and column 2 gets MB_Mode. Columns
                // 3 to 6 are not written here, so they keep what the row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                // writeAddr moves only after the last column is written, so all columns land in
                // the same row. The modulo wraps it: 511 becomes 512 and then 0, keeping it inside
                // 512 rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private static MB_NormallyViewModel _instance;
    }
}

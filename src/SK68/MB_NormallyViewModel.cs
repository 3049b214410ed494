/*
 * Backs the page for the keyboard's steady single-colour lighting mode. Its properties read and
 * write the colour and isCustomRGB fields in NavigationViewModel.Instance.mixButtom.normally, so
 * the values live in shared state rather than in this object. Opening the page selects the
 * NORMALLY mode, creates the page thread the first time and sets mre, while closing only resets
 * mre. Each PageThread_Proc run packs the mode, the flag and the colour into the next row of the
 * connected device's send buffer and then moves its write index on, wrapping after 512 rows.
 */
namespace RenraDex.Keyboard.SK68
{
    using System;

    using System.Windows;
    using System.Windows.Media;

    using Helpers;

    public class MB_NormallyViewModel : ViewModelBase
    {
        private static MB_NormallyViewModel _instance = null;
        /// <summary>
        /// Creates one shared instance on the first read. The setter can replace it, and later
        /// reads return whatever was last assigned.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_NormallyViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public SolidColorBrush NormallyColor
        {
            get
            {
                // Builds a new brush from the three stored bytes on every read. Two reads never
                // return the same object, and changing a returned brush does not write back to the
                // stored channels.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r
                    , NavigationViewModel.Instance.mixButtom.normally.g
                    , NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // The colour is stored, newTaskID is bumped and the change notified only when at
                // least one channel differs, so setting the same colour again causes no work.
                if ((NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    OnPropertyChanged(nameof(NormallyColor));
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set
            {
                // Unlike the colour, this setter stores and bumps newTaskID even when the value is
                // unchanged, and it does not notify.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading the page takes the same path as an explicit "Open" command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return (true);
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here, so "Open" and "open" both map to OPEN. A name that
            // matches no member throws, and a parameter that is not a string fails the cast.
            MB_NormallyPageCmd cmd = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_NormallyPageCmd.OPEN:
                    // The page thread is created only once. A later Open after Close finds tPage
                    // already set and just sets mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Records NORMALLY as the active mode in the shared navigation state.
                    // PageThread_Proc in this class sends that value in byte 2.
                    NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    // Close leaves the thread, the mode and the stored colour in place; it only
                    // resets mre and disables the page.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no entry of fastConnList is selected, and then nothing is
            // queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each row of sendBuf.data is one outgoing record, and writeAddr picks the row.
                // Bytes 0 and 1 get the fixed values 8 and 5, as in every page here, and byte 2
                // carries MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // Bytes 8 to 10 hold red, green and blue, and each read of NormallyColor builds
                // its own brush from the same stored channels. Bytes 3 to 6 of the row are not
                // written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Keeps the index in 0 to 511, so 511 becomes 512 and then 0, and the buffer is
                // reused as a ring. The index moves only after every field of the row has been
                // filled.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Binds an RGB colour and a one-byte flag to the shared
 * NavigationViewModel.Instance.mixButtom.normally record, so the values live there and not in this
 * view model, and copies them into the active connection's send buffer. Changing the colour
 * increments newTaskID and raises change notification, while setting the flag only increments
 * newTaskID. The Open page command creates the page thread on first use, calls mre.Set, switches
 * MB_Mode to NORMALLY and enables the page; Close calls mre.Reset and disables it.
 */
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK87
{
    public class MB_NormallyViewModel : Helpers.ViewModelBase
    {
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_NormallyViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        private static MB_NormallyViewModel instance = null;

        public System.Windows.Media.SolidColorBrush NormallyColor
        {
            get
            {
                // A new brush is built from the three stored channels on every read, so editing
                // the returned brush never changes the stored colour; only the setter does.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r,
                    NavigationViewModel.Instance.mixButtom.normally.g,
                    NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // Only a real colour change bumps the task id and notifies; setting the
                // same colour again does nothing.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    // Notified only after all three channels are stored, so the binding never
                    // sees a half-written colour.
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
            // Unlike NormallyColor, every set increments newTaskID even when the value is
            // unchanged, and no change notification is raised.
            set
            {
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// The mixed-case "Open" still matches OPEN because the parse in PageCmd_Execute ignores
        /// case.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" and "OPEN" both select OPEN; a null string or a name
            // not in MB_NormallyPageCmd makes Enum.Parse throw, and a non-string parameter fails
            // the cast.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // The page thread is created only on the first Open; later Opens reuse it and
                    // just set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Fills row writeAddr of the active connection's send buffer with 8 and 5 in slots 0 and
        /// 1, the mode in slot 2, the flag in slot 7 and red, green, blue in slots 8 to 10; slots 3
        /// to 6 keep whatever that row already held.
        /// </summary>
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection is selected, so nothing is written and
            // writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                // writeAddr moves only after the whole row is filled, so all fields land in one
                // row; the modulo wraps it, e.g. 511 becomes 512 and then 0, keeping it within
                // rows 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

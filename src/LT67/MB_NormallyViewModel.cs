/*
 * Holds the Normally lighting color and custom-RGB flag, stored in
 * NavigationViewModel.Instance.mixButtom.normally, and writes them into HID report rows. OPEN and
 * CLOSE drive the page thread and IsEnabled in the same way as the other mode pages.
 * PageThread_Proc fills one row of the selected connection's send buffer per pass. There is no
 * speed value, so columns 4 and 5 of the row are not written here.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.LT67
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        public static MB_NormallyViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_NormallyViewModel();
                return _Instance; }
            set { _Instance = value; }
        }
        private static MB_NormallyViewModel _Instance = null;

        public SolidColorBrush NormallyColor
        {
            get
            {
                var colorBrush = new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r,
                    NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
                return colorBrush;
            }
            set
            {
                // This setter has no IsEnabled check, so a color assigned while the page is closed
                // is still stored. When any of R, G or B changes, it bumps newTaskID and calls
                // OnPropertyChanged for NormallyColor so bindings reread the new brush.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    {
                        NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                        newTaskID++;
                        OnPropertyChanged(nameof(NormallyColor));
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB; }
            // newTaskID is bumped on every assignment, even of the value already stored.
            set { NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value; newTaskID++; }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // When the page loads, it passes OPEN through PageCmd.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), parameter as string, ignoreCase: true))
            {
                case MB_NormallyPageCmd.OPEN:
                    {
                        // tPage is only built on the first OPEN, while mre.Set is repeated on each
                        // OPEN.
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();

                        // OPEN writes NORMALLY into the shared MB_Mode, the value PageThread_Proc
                        // later sends in column 2.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY; newTaskID++;
                        IsEnabled = true;
                    }
                    break;

                case MB_NormallyPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written and writeAddr stays put while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Column 2 is read from the shared MB_Mode at send time rather than fixed. If
                // another page has since changed MB_Mode, that value goes out with the Normally
                // color.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;

                // Columns 8 to 11 hold the flag, then R, G and B. Each color byte comes from a
                // freshly built NormallyColor brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // The index advances only after the row is complete: 511 + 1 becomes 512, and %=
                // 512 returns it to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

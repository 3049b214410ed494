/*
 * Holds the settings of the normally lighting effect, which has a colour and a custom-RGB flag but
 * no speed, and queues them for the connected device. Both properties store straight into
 * NavigationViewModel.Instance.mixButtom.normally and mark each change by incrementing newTaskID.
 * OPEN, from PageCmd_Execute, starts the page thread on first use and signals mre, and CLOSE
 * resets it. Each PageThread_Proc pass writes one row into the device's 512-row sendBuf ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        private static MB_NormallyViewModel _Instance;
        public static MB_NormallyViewModel Instance
        {
            // The instance is built on first read. Assigning replaces it for every later caller.
            get { return _Instance ?? (_Instance = new MB_NormallyViewModel()); }
            set { _Instance = value; }
        }

        public SolidColorBrush NormallyColor
        {
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r,NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b)); }
            set
            {
                // Unlike the other effect pages, this setter has no IsEnabled check, so colour
                // changes are stored while the page is closed too. Alpha is not compared.
                if ((NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    // A change notification is raised only when a channel actually differed, using
                    // a property name from the string table.
                    OnPropertyChanged(StringTable.Get(20778));
                }
            }
        }
      

        public Byte IsCustomRGB
        {
           get { return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB; }
            // Every set counts as a change, even when the value is unchanged.
            set { NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value; newTaskID++; }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The string-table entry is passed to PageCmd, so it must parse as an
            // MB_NormallyPageCmd name.
            PageCmd.Execute(StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter or an unknown name throws before the
            // switch is reached.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is still null, so reopening reuses the
                    // existing thread.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    // MB_Mode is set to 2 here. The page thread always writes 2 into byte 2,
                    // so a change to MB_Mode from elsewhere does not change what is sent.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    // IsEnabled goes false, but on this page that does not block colour edits.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // The write is skipped entirely when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // The effect number is this page's constant 2, not read from the shared MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
                // No speed is written, so this page leaves bytes 3 to 7 of the row untouched. Byte
                // 8 is the flag and bytes 9 to 11 are the colour, and each of the three colour
                // reads builds a new brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // The index wraps after 512 rows, so writeAddr 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

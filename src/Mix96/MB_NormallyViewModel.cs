/*
 * Holds the colour and custom-RGB flag of the normally lighting mode and writes them into the
 * active connection's send buffer. NormallyColor and IsCustomRGB read and write
 * NavigationViewModel.Instance.mixButtom.normally directly, and each change bumps newTaskID. OPEN
 * starts the page thread if none exists, sets mre, selects NORMALLY as MB_Mode and enables the
 * page, while CLOSE resets mre and disables it. PageThread_Proc writes one record with header
 * bytes, the current mode and the colour, then advances the ring index.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mix96
{
    public class MB_NormallyViewModel : Helpers.ViewModelBase
    {
        private static MB_NormallyViewModel _Instance;
        /// <summary>
        /// Lazily creates the shared instance; a null assignment causes a new one on the next read.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_NormallyViewModel(); return _Instance; }
            set { _Instance = value; }
        }

        public SolidColorBrush NormallyColor
        {
            // Returns a newly built brush each time, made from the stored channels.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b)); }
            // Unlike the other colour pages this setter does not check IsEnabled.
            set { if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R || NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G || NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B) { NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R; NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G; NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B; newTaskID++; } }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB; }
            // Stores and bumps newTaskID on every set, even for an unchanged value.
            set { NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value; newTaskID++; }
        }
        
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load reuses the OPEN command.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; unknown names throw, and the parameter must be a string.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // Starts the page thread only on the first open.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    // This page's record copies MB_Mode into byte 2, so the value set here is the
                    // one sent.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    // CLOSE does not restore any earlier mode.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No connection (conn_index of -1) means no record and no advance of writeAddr.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // MB_Mode is an int; the cast keeps only its low byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                // Bytes 3 to 7 are not written here and keep the slot's older contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.NormallyColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wraps the slot index into 0 to 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

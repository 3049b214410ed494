/*
 * Edits one lighting mode that has an RGB color and a custom-RGB byte. Both values live in
 * NavigationViewModel.Instance.mixButtom.normally, so they outlast this page model, and each
 * stored change bumps the inherited newTaskID counter. The OPEN command starts the inherited page
 * thread the first time, sets mre and selects this mode in MB_Mode. CLOSE resets mre. When a
 * device is connected, PageThread_Proc writes the mode, flag and color into the next row of that
 * device's 512-row send buffer and moves the write index on.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenraDex.Keyboard.SK61
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        static private MB_NormallyViewModel _instance;
        /// <summary>
        /// Created on first read, so all callers share one model until the setter replaces it.
        /// </summary>
        static public MB_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_NormallyViewModel();
                return _instance;
            }
            set => _instance = value;
        }
        
        /// <summary>
        /// The getter builds a new opaque brush from the stored bytes on each read. The setter
        /// copies only R, G and B and ignores alpha.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // Writes only when at least one channel differs. Setting the same color again
                // leaves the store and newTaskID as they are.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R
                    || NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    // An empty property name tells WPF bindings that every property of this model
                    // may have changed.
                    RaisePropertyChanged("");
                }
            }
        }
        /// <summary>
        /// Unlike the color, this setter stores each assignment and bumps newTaskID even when the
        /// value is the same.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;

            set
            {
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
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
            // The parse ignores case, so "open" and "OPEN" both match. A name outside the enum
            // makes Enum.Parse throw, and a non-string parameter fails the cast.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // Only the first OPEN creates the thread. Later OPENs reuse it and just set
                    // mre again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Resets mre and disables the page, but keeps the thread object, so the next OPEN
                // skips PageThreadInit.
                case MB_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 selects no entry of fastConnList, so nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // One row of data is one outgoing record: 0x08 in column 0, 0x05 in column 1, and
                // in column 2 the mode number that OPEN stored in MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                // Columns 7 to 10 carry the flag, then R, G and B. Columns 3 to 6 are not written
                // by this page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                // Advances the ring index and wraps it: from row 511 it goes to 512, then 512 %
                // 512 = 0, so the next record reuses row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

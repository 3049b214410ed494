/*
 * Exposes the steady colour and custom-RGB flag kept in
 * NavigationViewModel.Instance.mixCircle.normally as bindable properties. This page has no speed.
 * PageCmd OPEN creates the page thread once, sets mre, selects NORMALLY as the current MC_Mode and
 * increments newTaskID. PageThread_Proc writes the flag and colour into one row of the selected
 * device's circular send buffer, leaving the speed columns untouched.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenraDex.Keyboard.Pro21
{
    public class MC_NormallyViewModel : ViewModelBase
    {
        private static MC_NormallyViewModel _instance;
        /// <summary>
        /// Lazily created shared instance. A set replaces it, and null forces a fresh one on the
        /// next read.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_NormallyViewModel();
                }
                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The getter returns a new opaque brush built from the stored bytes on every read, so
        /// PageThread_Proc reading it three times builds three brushes.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r,
                    NavigationViewModel.Instance.mixCircle.normally.g,
                    NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // Alpha is not compared, so a brush that differs only in transparency changes
                // nothing.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Of the colour setters shown, only this one raises PropertyChanged, so
                    // bindings re-read the colour after a change.
                    RaisePropertyChanged("NormallyColor");
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            // Increments newTaskID on every set, even when the flag is unchanged, and raises no
            // PropertyChanged.
            set
            {
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
        
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Convert.ToString((int)MC_NormallyPageCmd.OPEN));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A numeric string with no named member parses without error but matches no case, so
            // nothing happens.
            MC_NormallyPageCmd cmd = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_NormallyPageCmd.OPEN:
                    // Only the first open creates the page thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // Close leaves MC_Mode and the stored colour as they are.
                case MC_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Rows are written only while a device index is selected (not -1).
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Column 3 holds a constant for this page rather than the shared MC_Mode. Columns
                // 4 and 5 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Convert.ToByte((7));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // Moves to the next row and wraps at 512: 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

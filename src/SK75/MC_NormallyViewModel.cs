/*
 * Exposes the normally-mode colour and custom-RGB flag held in
 * NavigationViewModel.Instance.mixCircle.normally as bindable properties, and queues them as one
 * row in the connected device's send buffer. The setters write straight into that shared structure
 * and increment newTaskID. Opening the page creates the page thread once, sets mre and selects
 * NORMALLY as MC_Mode, while closing only resets mre and disables the page. PageThread_Proc writes
 * a row with no speed field, then advances writeAddr modulo 512.
 */
using System;
using System.Windows.Media;

using RenraDex.Keyboard.SK75;
using Helpers;

namespace RenraDex.Keyboard.SK75
{
    public class MC_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance; the setter allows replacing it.
        /// </summary>
        static MC_NormallyViewModel instance;
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_NormallyViewModel();
                }
                return MC_NormallyViewModel.instance;
            }
            set { instance = value; }
        }

        public SolidColorBrush NormallyColor
        {
            // A new brush is built from the stored r, g, b bytes on each get.
            get
            { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b)); }
            set
            {
                // The setter stores only R, G and B and ignores alpha. It is the only setter in
                // this class that calls RaisePropertyChanged, and it does so only after one of the
                // channels actually changed.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    RaisePropertyChanged("NormallyColor");
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB; }
            // Increments newTaskID on every assignment, including one that repeats the stored
            // value.
            set { NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
            newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The ignoreCase parse in PageCmd_Execute lets lowercase "open" select OPEN.
            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // An unknown name makes Enum.Parse throw, and a non-string parameter makes the cast
            // throw; default only covers other parsed members.
            switch ((MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true))
            {
                case MC_NormallyPageCmd.OPEN:
                    {
                        // The thread is created only on the first OPEN; CLOSE keeps tPage, so
                        // reopening skips this step.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_NormallyPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Column 3 holds 7 for this page. Columns 4 and 5 are not written, because this
                // mode has no speed. Column 8 takes the custom-RGB flag and columns 9 to 11 the
                // colour. With conn_index -1, nothing is written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // Wraps after 512 rows, e.g. writeAddr 511 advances to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

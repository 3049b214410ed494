/*
 * Keeps the settings for the mix circle's NORMALLY mode and queues them for the connected device.
 * NormallyColor and IsCustomRGB have no fields of their own; they read and write the shared
 * NavigationViewModel.Instance.mixCircle.normally record, so other view models see the same
 * values. OPEN calls PageThreadInit the first time, then calls mre.Set and switches MC_Mode; CLOSE
 * calls mre.Reset. PageThread_Proc copies the current values into the next row of the selected
 * connection's send buffer.
 */
using System;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.Mon65
{
    public class MC_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazy singleton: it is created on the first read of Instance. The setter can replace it,
        /// and if it is set to null the next read builds a fresh instance.
        /// </summary>
        private static MC_NormallyViewModel instance = null;
        public static MC_NormallyViewModel Instance
        {
            get { if (instance == null) { instance = new MC_NormallyViewModel(); } return MC_NormallyViewModel.instance; }
            set { MC_NormallyViewModel.instance = value; }
        }


        /// <summary>
        /// Builds a new brush on every read from the stored r, g and b bytes. Color.FromRgb makes
        /// it fully opaque.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get 
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // The value is stored only when at least one channel differs; only then is
                // newTaskID bumped and the notification raised. Setting (255,0,0) twice does
                // nothing the second time, and the alpha of the incoming brush is ignored.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    this.OnPropertyChanged("NormallyColor");
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB; 
            }
            // Unlike NormallyColor, this setter has no equality check and raises no change
            // notification, and every set bumps newTaskID.
            set
            {
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading sends "OPEN" through PageCmd, so it takes the same path as an explicit open
            // command.
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" also works. A string that matches no member
            // throws, and a parameter that is not a string fails the cast.
            MC_NormallyPageCmd command = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (command)
            {
                case MC_NormallyPageCmd.OPEN:
                    {
                        // tPage stays set after the first OPEN, so later OPENs skip PageThreadInit
                        // and only call mre.Set.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        this.mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MC_NormallyPageCmd.CLOSE:
                    {
                        // CLOSE leaves tPage in place, so a later OPEN reuses it.
                        this.mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each call fills row writeAddr of the two-dimensional data buffer. Slots 0 to 2
                // hold a fixed header whose third byte differs by mode (0x08 here, 0x07 on the
                // star page, 0x06 on the stream page), slot 7 holds the custom-RGB flag, and slots
                // 8 to 10 hold the color.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // NormallyColor is read three times, and each read builds a new brush from the
                // same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                // Incrementing and then wrapping keeps writeAddr in 0..511: from 511 it becomes
                // 512 and then 0, so the rows form a 512-entry ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }

    }
}

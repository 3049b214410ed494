/*
 * Backs the rotating-colour page of the mix wheel, keeping its colour and custom-colour flag in
 * NavigationViewModel.Instance.mixWheel.rotate. RotateColor converts between those three stored
 * bytes and a WPF brush. Setting a different colour also sets IsCustomRGB to 1 through
 * IsCustomCmd_Execute. Opening the page starts the page thread once, signals mre and bumps
 * newTaskID, but leaves MW_Light_Mode as it was. PageThread_Proc queues records with the literal
 * 15 in byte 3 followed by the flag and colour, and closing clears mre and disables the page.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using RenraDex;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{   
    public class MW_RotateViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of the lazy singleton; it is null until Instance is first read or
        /// assigned.
        /// </summary>
        private static MW_RotateViewModel instance;

        /// <summary>
        /// The getter builds the instance on first use. The setter can replace it, and assigning
        /// null causes a rebuild on the next get.
        /// </summary>
        public static MW_RotateViewModel Instance
        {
            get
            {
                if (MW_RotateViewModel.instance == null)
                {
                    MW_RotateViewModel.instance = new MW_RotateViewModel();
                }
                return MW_RotateViewModel.instance;
            }
            set
            {
                MW_RotateViewModel.instance = value;
            }
        }

        /// <summary>
        /// Every read returns a new brush with alpha 255 built from the stored bytes.
        /// </summary>
        public SolidColorBrush RotateColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixWheel.rotate.r, NavigationViewModel.Instance.mixWheel.rotate.g, NavigationViewModel.Instance.mixWheel.rotate.b));
            }
            set
            {
                // Alpha is neither compared nor stored. A brush equal in R, G and B to the stored
                // one changes nothing and leaves the flag alone.
                if (NavigationViewModel.Instance.mixWheel.rotate.r != value.Color.R || NavigationViewModel.Instance.mixWheel.rotate.g != value.Color.G || NavigationViewModel.Instance.mixWheel.rotate.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.rotate.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.rotate.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.rotate.b = value.Color.B;
                    // Together with the IsCustomRGB setter, one colour change increments newTaskID
                    // twice.
                    newTaskID++;
                    this.IsCustomCmd_Execute("RotateIsCustomCmd");
                    return;
                }
            }
        }

        /// <summary>
        /// Picking a colour switches the page's custom colour on (the parameter names the switch).
        /// </summary>
        public void IsCustomCmd_Execute(object parameter)
        {
            // The parameter is ignored; the flag always becomes 1.
            IsCustomRGB = 1;
            // Needed because the IsCustomRGB setter raises no notification of its own.
            OnPropertyChanged("IsCustomRGB");
        }

        /// <summary>
        /// The setter bumps newTaskID on every write, with no check for an unchanged value.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.rotate.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixWheel.rotate.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. Unknown names throw ArgumentException, non-string parameters
            // throw InvalidCastException, and a numeric string matching no case does nothing.
            switch ((MW_RotatePageCmd)System.Enum.Parse(typeof(MW_RotatePageCmd), (string)parameter, true))
            {
                case MW_RotatePageCmd.OPEN:
                    {
                        // The thread is created only while tPage is null, so reopening reuses it.
                        if (this.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        this.mre.Set();
                        newTaskID++;
                        this.IsEnabled = true;
                        return;
                    }
                case MW_RotatePageCmd.CLOSE:
                    {
                        this.mre.Reset();
                        this.IsEnabled = false;
                        return;
                    }
            }
        }

        /// <summary>
        /// Writes one record at the current write slot of the connected device's sendBuf; it is
        /// skipped while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 16;
                // Byte 3 is the literal 15 here, not MW_Light_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 15;
                // Byte 8 carries the flag, and bytes 9 to 11 carry R, G and B, each read through a
                // new brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.RotateColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.RotateColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.RotateColor.Color.B;
                // Moves to the next of 512 slots, wrapping 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

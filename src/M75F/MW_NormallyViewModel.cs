/*
 * Backs the steady-colour page of the mix wheel, keeping its colour and custom-colour flag in
 * NavigationViewModel.Instance.mixWheel.normally. NormallyColor converts between those three
 * stored bytes and a WPF brush. Choosing a new colour also switches IsCustomRGB on through
 * IsCustomCmd_Execute. Opening the page sets MW_Light_Mode to 5, starts the page thread once and
 * signals mre. PageThread_Proc then queues records carrying mode 5, the flag and the colour, and
 * closing clears mre and disables the page.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using RenraDex;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{   
    public class MW_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of the lazy singleton; it is null until Instance is first read or
        /// assigned.
        /// </summary>
        private static MW_NormallyViewModel instance;

        /// <summary>
        /// The getter builds the instance on first use. The setter can replace it, and assigning
        /// null makes the next get build a new one.
        /// </summary>
        public static MW_NormallyViewModel Instance
        {
            get
            {
                if (MW_NormallyViewModel.instance == null)
                {
                    MW_NormallyViewModel.instance = new MW_NormallyViewModel();
                }
                return MW_NormallyViewModel.instance;
            }
            set
            {
                MW_NormallyViewModel.instance = value;
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored bytes with alpha fixed at 255, so reference
        /// comparisons between reads never match.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixWheel.normally.r, NavigationViewModel.Instance.mixWheel.normally.g, NavigationViewModel.Instance.mixWheel.normally.b));
            }
            set
            {
                // Only the RGB channels are compared and stored, and the alpha of the incoming
                // brush is ignored. A null brush throws when value.Color is read.
                if (NavigationViewModel.Instance.mixWheel.normally.r != value.Color.R || NavigationViewModel.Instance.mixWheel.normally.g != value.Color.G || NavigationViewModel.Instance.mixWheel.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.normally.b = value.Color.B;
                    // A colour change bumps newTaskID here and again inside the IsCustomRGB
                    // setter, so it counts twice.
                    newTaskID++;
                    this.IsCustomCmd_Execute("NormallyIsCustomCmd");
                    return;
                }
            }
        }

        /// <summary>
        /// Picking a colour switches the page's custom colour on (the parameter names the switch).
        /// </summary>
        public void IsCustomCmd_Execute(object parameter)
        {
            // The parameter is ignored, and the flag is set to 1 even if it already was.
            IsCustomRGB = 1;
            // The IsCustomRGB setter raises no change notification itself, so the binding is told
            // here.
            OnPropertyChanged("IsCustomRGB");
        }

        /// <summary>
        /// The setter stores any byte and bumps newTaskID on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.normally.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixWheel.normally.isCustomRGB = value;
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
            switch ((MW_NormallyPageCmd)System.Enum.Parse(typeof(MW_NormallyPageCmd), (string)parameter, true))
            {
                case MW_NormallyPageCmd.OPEN:
                    {
                        // The page thread is made only on the first open; later opens reuse it.
                        if (this.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        this.mre.Set();
                        // This 5 matches the literal that PageThread_Proc writes into byte 3.
                        NavigationViewModel.Instance.MW_Light_Mode = 5;
                        newTaskID++;
                        this.IsEnabled = true;
                        return;
                    }
                case MW_NormallyPageCmd.CLOSE:
                    {
                        this.mre.Reset();
                        this.IsEnabled = false;
                        return;
                    }
            }
        }

        /// <summary>
        /// Queues one record at the current write slot of the connected device's sendBuf, or does
        /// nothing while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 16;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                // Byte 8 carries the custom flag, and bytes 9 to 11 carry R, G and B. Each channel
                // read builds a fresh brush from the same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.NormallyColor.Color.B;
                // Advances the slot and wraps at 512, so 511 goes to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

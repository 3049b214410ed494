/*
 * Backs the twins lighting page of the mix wheel, which has a speed, a colour and a custom-colour
 * flag. All three are stored in NavigationViewModel.Instance.mixWheel.twins and exposed as
 * TwinsSpeed, TwinsColor and IsCustomRGB. Opening sets MW_Light_Mode to 8, creates the page thread
 * on first open and signals mre. PageThread_Proc then queues records holding mode 8, the speed,
 * the flag and the colour into the connected device's sendBuf. Closing clears mre and disables the
 * page.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using RenraDex;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{   
    public class MW_TwinsViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of the lazy singleton; it is null until Instance is first read or
        /// assigned.
        /// </summary>
        private static MW_TwinsViewModel instance;

        /// <summary>
        /// The getter creates the instance on first use. The setter can replace it, and null makes
        /// the next get rebuild.
        /// </summary>
        public static MW_TwinsViewModel Instance
        {
            get
            {
                if (MW_TwinsViewModel.instance == null)
                {
                    MW_TwinsViewModel.instance = new MW_TwinsViewModel();
                }
                return MW_TwinsViewModel.instance;
            }
            set
            {
                MW_TwinsViewModel.instance = value;
            }
        }

        /// <summary>
        /// The int is compared first, then cut to its low byte when stored: 511 is stored as 255.
        /// newTaskID moves only on a real change.
        /// </summary>
        public int TwinsSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.twins.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.twins.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.twins.speed1 = (byte)value;
                    newTaskID++;
                    return;
                }
            }
        }

        /// <summary>
        /// Reads return a fresh brush with alpha 255 from the stored bytes. Writes compare and
        /// store only R, G and B, and leave IsCustomRGB as it is.
        /// </summary>
        public SolidColorBrush TwinsColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixWheel.twins.r, NavigationViewModel.Instance.mixWheel.twins.g, NavigationViewModel.Instance.mixWheel.twins.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixWheel.twins.r != value.Color.R || NavigationViewModel.Instance.mixWheel.twins.g != value.Color.G || NavigationViewModel.Instance.mixWheel.twins.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.twins.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.twins.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.twins.b = value.Color.B;
                    // Incremented once per colour change, since this setter does not go through
                    // the IsCustomRGB setter.
                    newTaskID++;
                    return;
                }
            }
        }

        /// <summary>
        /// The setter accepts any byte and bumps newTaskID on every write, with no notification
        /// raised here.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixWheel.twins.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixWheel.twins.isCustomRGB = value;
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
            switch ((MW_TwinsPageCmd)System.Enum.Parse(typeof(MW_TwinsPageCmd), (string)parameter, true))
            {
                case MW_TwinsPageCmd.OPEN:
                    {
                        // The page thread is created only on the first open; later opens reuse it.
                        if (this.tPage == null)
                        {
                            base.PageThreadInit(30);
                        }
                        this.mre.Set();
                        // Matches the literal 8 that PageThread_Proc writes into byte 3.
                        NavigationViewModel.Instance.MW_Light_Mode = 8;
                        newTaskID++;
                        this.IsEnabled = true;
                        return;
                    }
                case MW_TwinsPageCmd.CLOSE:
                    {
                        this.mre.Reset();
                        this.IsEnabled = false;
                        return;
                    }
            }
        }

        /// <summary>
        /// Writes one record at the current write slot of the connected device's sendBuf, or
        /// nothing while conn_index is -1. Only the listed byte positions are assigned.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 16;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                // Speed goes low byte first into bytes 4 and 5; a speed of 150 gives 150 and 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.TwinsSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.TwinsSpeed >> 8);
                // Byte 8 carries the flag, and bytes 9 to 11 carry R, G and B. Each channel read
                // creates a new brush from the same stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.TwinsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.TwinsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.TwinsColor.Color.B;
                // Advances the slot and wraps it at 512, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

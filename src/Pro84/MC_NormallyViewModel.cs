/*
 * Holds the RGB color and custom-RGB flag stored in
 * NavigationViewModel.Instance.mixCircle.normally and writes them as one row into the connected
 * device's send buffer from the base class page thread. Both setters bump newTaskID, and the color
 * setter also raises a change notification. PageCmd "OPEN", also run on Loaded, creates the page
 * thread once, sets mre and sets MC_Mode to NORMALLY; "CLOSE" resets mre. Unlike the speed-based
 * pages, this row carries no speed bytes.
 */
using RenraDex.Keyboard.Pro84;
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro84
{
    public class MC_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance: it is created on first read and can be replaced through the
        /// setter.
        /// </summary>
        private static MC_NormallyViewModel mc;

        public static MC_NormallyViewModel Instance
        {
            get { if (mc == null) mc = new MC_NormallyViewModel(); return MC_NormallyViewModel.mc; }
            set { MC_NormallyViewModel.mc = value; }
        }

        
        /// <summary>
        /// The getter returns a new opaque brush, built from the stored channels, on each read.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r,
                                                         NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // Only R, G and B are compared, and alpha is ignored. A null brush throws
                // NullReferenceException.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = (value.Color.R);
                    NavigationViewModel.Instance.mixCircle.normally.g = (value.Color.G);
                    NavigationViewModel.Instance.mixCircle.normally.b = (value.Color.B);
                    newTaskID++;
                    // Raised only when a channel changed, so bindings reread the getter and show
                    // the stored, opaque color.
                    OnPropertyChanged("NormallyColor");
                }
            }
        }

        /// <summary>
        /// Bumps newTaskID on every assignment and raises no change notification, unlike
        /// NormallyColor.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so the "Close" from MixCircleViewModel reaches CLOSE. An
            // unknown name throws ArgumentException.
            MC_NormallyPageCmd cmd = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (String)parameter, true);

            switch (cmd)
            {
                case MC_NormallyPageCmd.OPEN:

                    // The page thread is created only while tPage is null. A reopen only sets mre
                    // again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    // tPage is left set, so the next OPEN reuses the existing thread.
                    mre.Reset();

                    this.IsEnabled = false;
                    break;
            }

        }

        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills row writeAddr as follows: byte 0
        /// = 0x8, byte 1 = 11, byte 3 = 0x7, byte 8 = custom-RGB flag, and bytes 9 to 11 = R, G, B.
        /// Bytes 2 and 4 to 7 are not written, so they keep the row's earlier content.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 0] = (0x8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 3] = 0X7;


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel read builds a fresh brush through the NormallyColor getter.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr, 11] = NormallyColor.Color.B;



                // Advance only after the row is filled. The %= 512 takes 511 through 512 back to
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                    .sendBuf.writeAddr %= 512;






            }
        }


        
    }
}

/*
 * Holds the steady-color settings for the mix-circle lighting, with no speed, and writes them into
 * the device send buffer. The color and custom-color flag live in
 * NavigationViewModel.Instance.mixCircle.normally, and setting either bumps newTaskID. OPEN starts
 * the page thread once, sets mre and selects the normally mode, while CLOSE resets mre. This is
 * the only mix-circle page among these whose color setter also raises a property change, so bound
 * views see the new brush.
 */
namespace RenraDex.Keyboard.Pro64
{
    using RenraDex.Helpers;
    using System;
    using System.Windows.Media;

    public class MC_NormallyViewModel : ViewModelBase
    {
        private static MC_NormallyViewModel instance;

        /// <summary>
        /// Each get returns a new brush built from the stored r, g and b bytes, so a returned brush
        /// doesn't track later changes.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // Only R, G and B are compared; a brush that differs only in alpha changes
                // nothing, triggers no notification and does not bump newTaskID.
                if (((NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G)) || (NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // The notification fires only after all three bytes are stored, so a handler
                    // reading NormallyColor sees the complete new color.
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
            set
            {
                // There is no equality check here, so writing the same value still bumps
                // newTaskID.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_NormallyViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is matched to MC_NormallyPageCmd ignoring case. An unknown name
            // throws from Enum.Parse, and a non-string parameter throws InvalidCastException.
            switch (((MC_NormallyPageCmd) Enum.Parse(typeof(MC_NormallyPageCmd), (string) parameter, true)))
            {
                case MC_NormallyPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so repeated OPENs don't create
                    // more threads.
                    if (base.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    base.mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;

                case MC_NormallyPageCmd.CLOSE:
                    base.mre.Reset();
                    // The stored color and flag are kept across CLOSE, so reopening the page
                    // starts from the last values.
                    this.IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 = 7, then byte 8 the flag and bytes 9–11 the color. Bytes 2 and 4–7 are
                // not written, so a reused row keeps its old speed bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // The three channel reads each call the getter, which builds a new brush every
                // time.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.NormallyColor.Color.B;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // 0x200 is 512 rows, so after row 511 the next record goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 0x200;
            }
        }
    }
}

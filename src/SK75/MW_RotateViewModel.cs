/*
 * Edits the color and the custom-RGB flag in NavigationViewModel.Instance.mixWheel.rotate and,
 * while the page is open, writes them into one row of the connected device's send buffer. The
 * color getter builds a brush from the stored bytes on every call. The setter stores changed
 * channels, bumps newTaskID and raises RotateColor. OPEN sets up the page thread once and bumps
 * newTaskID but leaves MW_Light_Mode as it was, because the packet carries its own fixed mode
 * byte.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// 旋转
    /// </summary>
    public class MW_RotateViewModel : ViewModelBase
    {
        private static MW_RotateViewModel _theInstance = null;
        /// <summary>
        /// The instance is created lazily on the first get. Assigning null makes the next get
        /// create a new one.
        /// </summary>
        public static MW_RotateViewModel Instance
        {
            get { if (_theInstance == null) _theInstance = new MW_RotateViewModel(); return _theInstance; }
            set { _theInstance = value; }
        }

        public SolidColorBrush RotateColor
        {
            // Every get returns a new brush with alpha 255, built with FromRgb from the three
            // stored bytes.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixWheel.rotate.r, NavigationViewModel.Instance.mixWheel.rotate.g, NavigationViewModel.Instance.mixWheel.rotate.b)); }
            set
            {
                // A change in any one of red, green or blue counts. Alpha is ignored, and a null
                // value would throw when value.Color is read.
                if (NavigationViewModel.Instance.mixWheel.rotate.r != value.Color.R ||
                    NavigationViewModel.Instance.mixWheel.rotate.g != value.Color.G ||
                    NavigationViewModel.Instance.mixWheel.rotate.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.rotate.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.rotate.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.rotate.b = value.Color.B;

                    newTaskID++;
                    // The notice follows the store, so a binding that re-reads gets the new bytes.
                    RaisePropertyChanged("RotateColor");
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixWheel.rotate.isCustomRGB; }
            set
            {
                // There is no equality check here, so setting the same flag still bumps newTaskID.
                NavigationViewModel.Instance.mixWheel.rotate.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Names match without regard to case. A string outside MW_RotatePageCmd makes
            // Enum.Parse throw, and a value that is not a string fails the cast.
            switch ((MW_RotatePageCmd)Enum.Parse(typeof(MW_RotatePageCmd), (string)parameter, true))
            {
                case MW_RotatePageCmd.OPEN:
                    // The thread is set up only on the first OPEN, while tPage is null.
                    if (tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    mre.Set();
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MW_RotatePageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // The write is skipped at -1 because that index would be out of range for
            // fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;
                // Byte 3 is the literal 15 rather than MW_Light_Mode, so the mode sent does not
                // depend on what another page stored there.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 15;
                // Byte 8 carries the flag, and bytes 9 to 11 carry red, green and blue from three
                // separate RotateColor reads.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RotateColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RotateColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RotateColor.Color.B;
                // Moves on one row and wraps at 512: 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

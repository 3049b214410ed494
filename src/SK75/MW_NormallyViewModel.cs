/*
 * Edits the steady color and the custom-RGB flag kept in
 * NavigationViewModel.Instance.mixWheel.normally, and while the page is open writes them into one
 * row of the connected device's send buffer. The color is not cached. The getter builds a new
 * brush from the stored r, g and b bytes, and the setter writes the channels back and bumps
 * newTaskID. OPEN sets up the page thread once, sets MW_Light_Mode to 5 and bumps newTaskID. CLOSE
 * resets mre and disables the page.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    public class MW_NormallyViewModel : ViewModelBase
    {
        private static MW_NormallyViewModel _theInstance = null;
        /// <summary>
        /// The first get builds the instance, and setting null makes the next get create a fresh
        /// one.
        /// </summary>
        public static MW_NormallyViewModel Instance
        {
            get { if (_theInstance == null) _theInstance = new MW_NormallyViewModel(); return _theInstance; }
            set { _theInstance = value; }
        }


        public SolidColorBrush NormallyColor
        {
            // Each get creates a new brush from the stored bytes with full alpha, because FromRgb
            // sets alpha to 255.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixWheel.normally.r, NavigationViewModel.Instance.mixWheel.normally.g, NavigationViewModel.Instance.mixWheel.normally.b)); }
            set
            {
                // Only red, green and blue are compared and stored, so the brush's alpha is
                // dropped. A null brush would throw here on value.Color.
                if (NavigationViewModel.Instance.mixWheel.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixWheel.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixWheel.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.normally.b = value.Color.B;

                    newTaskID++;
                    // This is raised only after a real change, so bindings read the color again
                    // from the stored bytes.
                    RaisePropertyChanged("NormallyColor");
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixWheel.normally.isCustomRGB; }
            set
            {
                // The flag is stored and bumps newTaskID even when the value is unchanged.
                NavigationViewModel.Instance.mixWheel.normally.isCustomRGB = value;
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
            // The parse is case-insensitive. An unknown name throws from Enum.Parse, and a
            // parameter that is not a string fails the cast.
            switch ((MW_NormallyPageCmd)Enum.Parse(typeof(MW_NormallyPageCmd), (string)parameter, true))
            {
                case MW_NormallyPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so reopening the page keeps
                    // the existing page thread.
                    if (tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MW_Light_Mode = 5;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MW_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // The write is skipped at -1, which would otherwise index fastConnList out of range.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;
                // Byte 3 is the literal 5, which matches the MW_Light_Mode that OPEN sets. Byte 2
                // and bytes 4 to 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each NormallyColor read builds a new brush from the current fields and supplies
                // the red, green and blue bytes for columns 9 to 11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;
                // This advances to the next row and wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

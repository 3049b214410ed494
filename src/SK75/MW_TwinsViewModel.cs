/*
 * Edits the speed, color and custom-RGB flag kept in NavigationViewModel.Instance.mixWheel.twins
 * and, while the page is open, writes all three into one row of the connected device's send
 * buffer. Speed and color are stored only when they change, while the flag is stored on every set.
 * Each of these stores bumps newTaskID. OPEN sets up the page thread once, sets MW_Light_Mode to 8
 * and bumps newTaskID. CLOSE resets mre and disables the page. PageThread_Proc packs mode 8, the
 * speed, the flag and the color into the row at writeAddr and moves to the next row.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// 灯沿
    /// </summary>
    public class MW_TwinsViewModel : ViewModelBase
    {
        private static MW_TwinsViewModel _theInstance = null;
        /// <summary>
        /// The first get creates the instance. Setting null makes the next get create a new one.
        /// </summary>
        public static MW_TwinsViewModel Instance
        {
            get { if (_theInstance == null) _theInstance = new MW_TwinsViewModel(); return _theInstance; }
            set { _theInstance = value; }
        }

        /// <summary>
        /// 流速度
        /// </summary>
        public int TwinsSpeed
        {
            get { return NavigationViewModel.Instance.mixWheel.twins.speed1; }
            set
            {
                // The speed is stored only when it differs from the current value, and newTaskID
                // is bumped only then. The byte cast keeps the low eight bits, so 300 becomes 44.
                if (NavigationViewModel.Instance.mixWheel.twins.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.twins.speed1 = (byte)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush TwinsColor
        {
            // Each get builds a new brush with alpha 255 from the stored r, g and b bytes.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixWheel.twins.r, NavigationViewModel.Instance.mixWheel.twins.g, NavigationViewModel.Instance.mixWheel.twins.b)); }
            set
            {
                // The red, green and blue channels are compared and stored, and the alpha of value
                // is ignored. A change bumps newTaskID, but no property-changed notice is raised
                // here. A null value would throw on value.Color.
                if (NavigationViewModel.Instance.mixWheel.twins.r != value.Color.R ||
                    NavigationViewModel.Instance.mixWheel.twins.g != value.Color.G ||
                    NavigationViewModel.Instance.mixWheel.twins.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixWheel.twins.r = value.Color.R;
                    NavigationViewModel.Instance.mixWheel.twins.g = value.Color.G;
                    NavigationViewModel.Instance.mixWheel.twins.b = value.Color.B;

                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixWheel.twins.isCustomRGB; }
            set
            {
                // The flag is stored and newTaskID is bumped even when the value does not change.
                NavigationViewModel.Instance.mixWheel.twins.isCustomRGB = value;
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
            // The parse ignores case, so "close" matches CLOSE. An unknown name throws from
            // Enum.Parse, and a parameter that is not a string fails the cast.
            switch ((MW_TwinsPageCmd)Enum.Parse(typeof(MW_TwinsPageCmd), (string)parameter, true))
            {
                case MW_TwinsPageCmd.OPEN:
                    // PageThreadInit is called only while tPage is null, so reopening the page
                    // keeps the same thread and only sets mre.
                    if (tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MW_Light_Mode = 8;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MW_TwinsPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // At -1 the row is not written, since fastConnList would be indexed out of range.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;
                // The literal 8 matches the MW_Light_Mode set on OPEN. Columns 2, 6 and 7 are not
                // written and keep whatever the row held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;
                // Speed goes low byte first: 0x0123 would give 0x23 in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(TwinsSpeed >> 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(TwinsSpeed >> 8);
                // Byte 8 is the flag. Bytes 9 to 11 come from three TwinsColor reads, and each
                // read builds a new brush from the current fields.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = TwinsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = TwinsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = TwinsColor.Color.B;
                // Moves on to the next row and wraps at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Holds the speed, color and custom-color flag for the FPS mode in the shared
 * NavigationViewModel.Instance.mixButtom.fps struct and packs them into rows of the connected
 * device's send buffer. The properties keep no state of their own: they read and write that
 * struct, and each accepted change bumps newTaskID. Loading the view runs PageCmd with "OPEN",
 * which creates the page thread once, sets mre, records FPS in MB_Mode and enables the page, while
 * "CLOSE" resets mre and disables it. PageThread_Proc writes the current values into the row at
 * writeAddr and moves writeAddr on around a 512-row ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.M96F
{
    public class MB_FpsViewModel : Helpers.ViewModelBase
    {
        private static MB_FpsViewModel instance;
        /// <summary>
        /// Created on the first get; the setter can replace it, and assigning null makes the next
        /// get build a fresh instance.
        /// </summary>
        public static MB_FpsViewModel Instance
        {
            get { if (instance == null) instance = new MB_FpsViewModel(); return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// Stored as a ushort, so the setter's cast truncates: -1 stores 65535 and 70000 stores
        /// 4464. newTaskID moves only when the int differs from the stored value.
        /// </summary>
        public int FpsSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.fps.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.fps.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.fps.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each get builds a new brush from the stored channels, and FromRgb makes it fully opaque;
        /// a brush passed to the setter is not kept, only its R, G and B.
        /// </summary>
        public SolidColorBrush FpsColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b));
            }
            set
            {

                // While the page is disabled, assignments are dropped, so a binding update before
                // OPEN or after CLOSE leaves the stored color as it was.
                if (IsEnabled)
                {

                    // One changed channel is enough: stored (255,0,0) and incoming (255,0,1)
                    // rewrite all three and bump newTaskID once, while an identical color changes
                    // nothing.
                    if ((NavigationViewModel.Instance.mixButtom.fps.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.fps.g != value.Color.G) ||
                         (NavigationViewModel.Instance.mixButtom.fps.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.fps.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.fps.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.fps.b = value.Color.B;
                        newTaskID++;

                    }

                };

            }
        }


        /// <summary>
        /// Unlike the speed and color setters, this one stores and bumps newTaskID even when the
        /// value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.fps.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.fps.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Opening on load means showing the view is enough to start the thread and claim the FPS
        /// mode.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parse ignores case, so "open" matches; a null or non-string parameter, or an unknown
            // name, makes Parse throw before any state changes.
            switch ((MB_FpsPageCmd)Enum.Parse(typeof(MB_FpsPageCmd), parameter as string, true))
            {
                //启用页面
                case MB_FpsPageCmd.OPEN:

                    // PageThreadInit(30) runs only while tPage is null, so later OPENs reuse the
                    // thread and only set mre again.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.FPS;

                    newTaskID++;

                    IsEnabled = true;
                    break;

                //关闭页面
                case MB_FpsPageCmd.CLOSE:
                    // Undoes the Set from OPEN. tPage is kept, so the next OPEN skips
                    // PageThreadInit.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (int)MB_MODE_CMD.FPS;

                // Speed is split little-endian: 300 writes 44 at index 4 and 1 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)FpsSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(FpsSpeed >> 8);

                // Indices 3, 6 and 7 are not written here, so they keep whatever an earlier pass
                // left in this row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FpsColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = FpsColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = FpsColor.Color.B;

                // After row 511, writeAddr becomes 512 and then 0, so the next row overwrites the
                // oldest slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

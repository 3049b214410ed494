/*
 * Ties the love mode's speed, color and custom-color flag to
 * NavigationViewModel.Instance.mixButtom.love and serialises them as rows of the connected
 * device's send buffer. Setters write straight into that struct and increment newTaskID whenever
 * they accept a value. When the view loads it sends "OPEN" through PageCmd, which starts the page
 * thread the first time, sets mre, sets MB_Mode to LOVE and enables the page, while "CLOSE" resets
 * mre and disables it. PageThread_Proc builds the row at writeAddr and then advances writeAddr,
 * wrapping at 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.M96F
{
    public class MB_LoveViewModel : Helpers.ViewModelBase
    {
        private static MB_LoveViewModel instance;
        /// <summary>
        /// The first get creates the instance. A null assigned through the setter is replaced by a
        /// new one on the next get.
        /// </summary>
        public static MB_LoveViewModel Instance
        {
            get { if (instance == null) instance = new MB_LoveViewModel(); return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// Backed by a ushort, so the cast wraps: 65537 stores 1 and -1 stores 65535. newTaskID
        /// only increments when the stored number actually changes.
        /// </summary>
        public int LoveSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.love.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.love.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.love.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Every get returns a newly built, fully opaque brush from the stored bytes. The setter
        /// copies out the three channels and keeps nothing else.
        /// </summary>
        public SolidColorBrush LoveColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.love.r, NavigationViewModel.Instance.mixButtom.love.g, NavigationViewModel.Instance.mixButtom.love.b));
            }
            set
            {

                // Assignments are discarded while the page is disabled. Once enabled, a null brush
                // throws when Color is read.
                if (IsEnabled)
                {

                    // A change in any channel rewrites all three and bumps newTaskID once. Stored
                    // (200,0,100) versus (200,1,100) updates, and identical values skip.
                    if ((NavigationViewModel.Instance.mixButtom.love.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.love.g != value.Color.G) ||
                         (NavigationViewModel.Instance.mixButtom.love.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.love.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.love.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.love.b = value.Color.B;
                        newTaskID++;

                    }

                };

            }
        }

        /// <summary>
        /// The value is written and newTaskID bumped even if it equals the stored one.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.love.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.love.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// The view opens the page itself on load.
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
            // Parsing ignores case. Null, a non-string parameter, or an undefined name throws.
            switch ((MB_LovePageCmd)Enum.Parse(typeof(MB_LovePageCmd), parameter as string, true))
            {
                //启用页面
                case MB_LovePageCmd.OPEN:

                    // PageThreadInit(30) is called only while tPage is null, so reopening keeps
                    // the same thread and just sets mre.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LOVE;

                    newTaskID++;

                    IsEnabled = true;
                    break;

                //关闭页面
                case MB_LovePageCmd.CLOSE:
                    // Undoes OPEN's Set. tPage remains, so reopening skips thread creation.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1, nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (int)MB_MODE_CMD.LOVE;

                // The speed goes low byte first: 258 writes 2 at index 4 and 1 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LoveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LoveSpeed >> 8);

                // Indices 3, 6 and 7 are skipped and keep earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LoveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LoveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LoveColor.Color.B;

                // After row 511 the index wraps to 0, overwriting the oldest queued row.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

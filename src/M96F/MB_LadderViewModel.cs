/*
 * Maps the ladder mode's speed, color, custom-color flag and direction onto
 * NavigationViewModel.Instance.mixButtom.ladder and packs them into the connected device's send
 * buffer. The properties hold no copies: reads and writes go straight to that shared struct, and
 * each accepted change raises newTaskID. On load the view issues PageCmd "OPEN", which creates the
 * page thread if needed, sets mre, stores LADDER in MB_Mode and enables the page, while "CLOSE"
 * resets mre and disables it. PageThread_Proc fills the row at writeAddr, including direction at
 * index 3, then advances writeAddr modulo 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.M96F
{
    public class MB_LadderViewModel : Helpers.ViewModelBase
    {
        private static MB_LadderViewModel instance;
        /// <summary>
        /// Lazily created on first access. The setter may swap it out, and null makes the next get
        /// create a new one.
        /// </summary>
        public static MB_LadderViewModel Instance
        {
            get { if (instance == null) instance = new MB_LadderViewModel(); return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// The cast to ushort wraps out-of-range input, so 70000 stores 4464 and -1 stores 65535.
        /// newTaskID changes only when the stored value differs.
        /// </summary>
        public int LadderSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ladder.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read constructs a new opaque brush from the stored bytes. Writes keep only R, G and
        /// B of the incoming brush.
        /// </summary>
        public SolidColorBrush LadderColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b));
            }
            set
            {

                // Disabled pages ignore color assignments, so bindings firing before OPEN or after
                // CLOSE do not alter the stored channels.
                if (IsEnabled)
                {

                    // Any single differing channel causes all three to be stored and one newTaskID
                    // bump. Stored (10,20,30) against (10,20,31) updates, and an equal color does
                    // nothing.
                    if ((NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G) ||
                         (NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B;
                        newTaskID++;

                    }

                };

            }
        }

        /// <summary>
        /// No equality check here: each assignment stores and bumps newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Like IsCustomRGB, this setter bumps newTaskID on every assignment. The byte is sent at
        /// index 3 of each row.
        /// </summary>
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.ladder.dir; }
            set
            {
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Opening on load starts the thread and sets MB_Mode as soon as the view appears.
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
            // The name match is case-insensitive. A null or non-string parameter, or a name absent
            // from MB_LadderPageCmd, raises an exception.
            switch ((MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), parameter as string, true))
            {
                //启用页面
                case MB_LadderPageCmd.OPEN:

                    // The page thread is created once (PageThreadInit(30)). Later opens only set
                    // mre.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;

                    newTaskID++;

                    IsEnabled = true;
                    break;

                //关闭页面
                case MB_LadderPageCmd.CLOSE:
                    // Reverses the Set from OPEN without discarding tPage.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // If conn_index is -1, no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (int)MB_MODE_CMD.LADDER;

                // The ladder row is the one in this group that fills index 3, here with Dir.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;

                // The speed is written low byte first: 600 yields 88 at index 4 and 2 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LadderSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LadderSpeed >> 8);

                // Indices 6 and 7 are left as a previous pass wrote them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LadderColor.Color.B;

                // Moving past row 511 wraps writeAddr to 0, so the oldest row is overwritten next.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Keeps the ladder lighting settings in NavigationViewModel.Instance.mixButtom.ladder (direction,
 * speed, custom-RGB flag and color) and packs them into an output row for the connected device.
 * The properties read and write that shared record directly, and each accepted write increments
 * newTaskID. OPEN starts the page thread if tPage is null, sets mre, selects LADDER as MB_Mode and
 * enables the page; CLOSE resets mre and disables it. PageThread_Proc copies the settings into row
 * writeAddr of the active connection's send buffer and advances writeAddr through a 512-row ring.
 * Ladder is the one colored mode here that also writes byte 3, the direction.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.LT64
{
    public class MB_LadderViewModel : ViewModelBase
    {

        private static MB_LadderViewModel _Instance;
        /// <summary>
        /// Shared instance, created lazily on a read when _Instance is null. Assigning null leads
        /// to a new one on the next read.
        /// </summary>
        public static MB_LadderViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_LadderViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        public MB_LadderViewModel()
        {
        }

        /// <summary>
        /// Ladder流动速度
        /// </summary>
        public int LadderSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.speed1;
            }
            set
            {
                // Skips the write and the newTaskID bump when the speed is unchanged.
                if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value)
                {
                    // In an unchecked context the cast truncates to 16 bits: 131072 becomes 0.
                    NavigationViewModel.Instance.mixButtom.ladder.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush LadderColor
        {
            get
            {
                // Each read wraps the stored ladder r, g and b in a new opaque brush.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b));
            }
            set
            {
                // Ignores colors while the page is disabled, so a closed page cannot change the
                // stored ladder color.
                if (IsEnabled)
                {
                    // value must be a non-null SolidColorBrush, or reading .Color throws. Any
                    // difference in R, G or B triggers the update; alpha is not kept.
                    if (NavigationViewModel.Instance.mixButtom.ladder.r != (value as System.Windows.Media.SolidColorBrush).Color.R || NavigationViewModel.Instance.mixButtom.ladder.g != (value as System.Windows.Media.SolidColorBrush).Color.G || NavigationViewModel.Instance.mixButtom.ladder.b != (value as System.Windows.Media.SolidColorBrush).Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.ladder.r = (value as System.Windows.Media.SolidColorBrush).Color.R;
                        NavigationViewModel.Instance.mixButtom.ladder.g = (value as System.Windows.Media.SolidColorBrush).Color.G;
                        NavigationViewModel.Instance.mixButtom.ladder.b = (value as System.Windows.Media.SolidColorBrush).Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB;
            }
            set
            {
                // Stores the flag and bumps newTaskID unconditionally, even if it equals the
                // current value.
                NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
                newTaskID++;
            }
        }

        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.dir;
            }
            set
            {
                // Like IsCustomRGB, Dir stores and bumps newTaskID with no change check. It is
                // copied unchanged into byte 3 of each row.
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes loading through PageCmd with "OPEN", so loading and an explicit open share
            // one path.
            PageCmd.Execute(MB_LadderPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A null or non-string parameter, or a name not in
            // MB_LadderPageCmd, makes Enum.Parse throw.
            switch ((MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), parameter as string, true))
            {
                case MB_LadderPageCmd.OPEN:
                    {
                        // Creates the page thread only if tPage is null; a reopened page reuses
                        // the existing one.
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.LADDER;
                        newTaskID++;
                        // Set last, so the LadderColor setter accepts colors only once mode and
                        // newTaskID are updated.
                        IsEnabled = true;
                    }
                    break;
                case MB_LadderPageCmd.CLOSE:
                    {
                        // Only mre and IsEnabled change here; the ladder settings and MB_Mode stay
                        // as they were.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped entirely while conn_index is -1, leaving writeAddr unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 and 1 fixed, 2 the LADDER mode, 3 the direction, 4–5 the
                // speed, 8 the custom-RGB flag, 9–11 the color. Bytes 6 and 7 are not assigned.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.LADDER;
                //方向
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LadderSpeed;
                // The speed goes low byte first: 65535 fills bytes 4 and 5 with 255 each, and 260
                // gives 4 and 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LadderSpeed >> 8);
                //自定义灯光
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (LadderColor as System.Windows.Media.SolidColorBrush).Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (LadderColor as System.Windows.Media.SolidColorBrush).Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (LadderColor as System.Windows.Media.SolidColorBrush).Color.B;

                // Steps to the next row; the modulo wraps 512 back to 0, keeping the index within
                // 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}

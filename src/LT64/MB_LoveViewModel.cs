/*
 * Keeps the love lighting settings in NavigationViewModel.Instance.mixButtom.love (speed,
 * custom-RGB flag and color) and packs them into an output row for the connected device. The
 * properties act directly on that shared record, and each accepted write increments newTaskID. The
 * OPEN command starts the page thread if tPage is null, sets mre, sets MB_Mode to LOVE and enables
 * the page; CLOSE resets mre and disables it. PageThread_Proc writes the current settings into row
 * writeAddr of the active connection's send buffer and moves writeAddr to the next of 512 rows.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.LT64
{
    public class MB_LoveViewModel : ViewModelBase
    {

        private static MB_LoveViewModel _Instance;
        /// <summary>
        /// Returns the shared instance, constructing it when _Instance is null. Assigning null
        /// causes a fresh construction on the next read.
        /// </summary>
        public static MB_LoveViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_LoveViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        public MB_LoveViewModel()
        {
        }

        /// <summary>
        /// Love流动速度
        /// </summary>
        public int LoveSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.love.speed1;
            }
            set
            {
                // Only a value different from the stored speed is written and counted in
                // newTaskID.
                if (NavigationViewModel.Instance.mixButtom.love.speed1 != value)
                {
                    // The UInt16 cast keeps the low 16 bits in an unchecked context: 65536 is
                    // stored as 0.
                    NavigationViewModel.Instance.mixButtom.love.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush LoveColor
        {
            get
            {
                // A new brush is built from the stored love r, g and b on every read.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.love.r, NavigationViewModel.Instance.mixButtom.love.g, NavigationViewModel.Instance.mixButtom.love.b));
            }
            set
            {
                // Color writes are dropped while the page is disabled, so the stored love color is
                // kept.
                if (IsEnabled)
                {
                    // Needs a non-null SolidColorBrush; null throws when .Color is read. Any R, G
                    // or B difference counts; alpha is never stored.
                    if (NavigationViewModel.Instance.mixButtom.love.r != (value as System.Windows.Media.SolidColorBrush).Color.R || NavigationViewModel.Instance.mixButtom.love.g != (value as System.Windows.Media.SolidColorBrush).Color.G || NavigationViewModel.Instance.mixButtom.love.b != (value as System.Windows.Media.SolidColorBrush).Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.love.r = (value as System.Windows.Media.SolidColorBrush).Color.R;
                        NavigationViewModel.Instance.mixButtom.love.g = (value as System.Windows.Media.SolidColorBrush).Color.G;
                        NavigationViewModel.Instance.mixButtom.love.b = (value as System.Windows.Media.SolidColorBrush).Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.love.isCustomRGB;
            }
            set
            {
                // Always writes and bumps newTaskID, even when the flag is unchanged.
                NavigationViewModel.Instance.mixButtom.love.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Opens through PageCmd with the text OPEN, reusing the explicit open path.
            PageCmd.Execute(MB_LovePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the enum name ignoring case. Enum.Parse throws for a null parameter
            // (including a non-string one after the as-cast) or a name not in MB_LovePageCmd.
            switch ((MB_LovePageCmd)Enum.Parse(typeof(MB_LovePageCmd), parameter as string, true))
            {
                case MB_LovePageCmd.OPEN:
                    {
                        // The page thread is only created while tPage is null.
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.LOVE;
                        newTaskID++;
                        // Enabled last, so LoveColor accepts changes only after the LOVE mode is
                        // selected.
                        IsEnabled = true;
                    }
                    break;
                case MB_LovePageCmd.CLOSE:
                    {
                        // Resets mre and disables the page; the stored love settings and MB_Mode
                        // are not touched.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No output when conn_index is -1, and writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 and 1 fixed, 2 the LOVE mode, 4–5 the speed, 8 the
                // custom-RGB flag, 9–11 the color. Bytes 3, 6 and 7 are not assigned here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.LOVE;
                //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LoveSpeed;
                // Low byte first: a speed of 256 writes 0 to byte 4 and 1 to byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LoveSpeed >> 8);
                //自定义灯光
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (LoveColor as System.Windows.Media.SolidColorBrush).Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (LoveColor as System.Windows.Media.SolidColorBrush).Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (LoveColor as System.Windows.Media.SolidColorBrush).Color.B;

                // Increment, then wrap modulo 512: row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}

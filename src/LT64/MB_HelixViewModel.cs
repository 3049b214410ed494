/*
 * Keeps the helix lighting settings in NavigationViewModel.Instance.mixButtom.helix (speed,
 * custom-RGB flag and color) and packs them into an output row for the connected device. The
 * properties work directly on that shared record, and each accepted change increments newTaskID.
 * Opening the page starts the page thread if tPage is null, sets mre, selects HELIX as MB_Mode and
 * enables the page; closing resets mre and disables it. PageThread_Proc writes the current
 * settings into row writeAddr of the active connection's send buffer, then moves writeAddr on by
 * one, wrapping at 512.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.LT64
{
    public class MB_HelixViewModel : ViewModelBase
    {

        private static MB_HelixViewModel _Instance;
        /// <summary>
        /// Built on first read while _Instance is null. The public setter can replace it, and a
        /// null assignment leads to a fresh instance on the next read.
        /// </summary>
        public static MB_HelixViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_HelixViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        public MB_HelixViewModel()
        {
        }

        /// <summary>
        /// Helix流动速度
        /// </summary>
        public int HelixSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.helix.speed1;
            }
            set
            {
                // Writes and bumps newTaskID only when the speed really changes.
                if (NavigationViewModel.Instance.mixButtom.helix.speed1 != value)
                {
                    // Values outside 0..65535 keep their low 16 bits in an unchecked context:
                    // 65537 is stored as 1.
                    NavigationViewModel.Instance.mixButtom.helix.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush HelixColor
        {
            get
            {
                // Returns a new brush on every read, built from the stored helix r, g and b bytes.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.helix.r, NavigationViewModel.Instance.mixButtom.helix.g, NavigationViewModel.Instance.mixButtom.helix.b));
            }
            set
            {
                // Colors arriving while the page is disabled are dropped, so the stored helix
                // color stays unchanged.
                if (IsEnabled)
                {
                    // Expects a non-null SolidColorBrush; a null value throws when .Color is read.
                    // Only R, G and B are compared and stored; alpha is discarded.
                    if (NavigationViewModel.Instance.mixButtom.helix.r != (value as System.Windows.Media.SolidColorBrush).Color.R || NavigationViewModel.Instance.mixButtom.helix.g != (value as System.Windows.Media.SolidColorBrush).Color.G || NavigationViewModel.Instance.mixButtom.helix.b != (value as System.Windows.Media.SolidColorBrush).Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.helix.r = (value as System.Windows.Media.SolidColorBrush).Color.R;
                        NavigationViewModel.Instance.mixButtom.helix.g = (value as System.Windows.Media.SolidColorBrush).Color.G;
                        NavigationViewModel.Instance.mixButtom.helix.b = (value as System.Windows.Media.SolidColorBrush).Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.helix.isCustomRGB;
            }
            set
            {
                // Always stores the value and bumps newTaskID, even when it equals the current
                // value.
                NavigationViewModel.Instance.mixButtom.helix.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends "OPEN" through PageCmd, so loading runs the same code as an explicit open
            // command.
            PageCmd.Execute(MB_HelixPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. A non-string parameter turns into null, and Enum.Parse
            // throws on it, as it does for a name not in MB_HelixPageCmd.
            switch ((MB_HelixPageCmd)Enum.Parse(typeof(MB_HelixPageCmd), parameter as string, true))
            {
                case MB_HelixPageCmd.OPEN:
                    {
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.HELIX;
                        newTaskID++;
                        // Enabling comes last, after the mode and newTaskID are set, so HelixColor
                        // changes are accepted only from then on.
                        IsEnabled = true;
                    }
                    break;
                case MB_HelixPageCmd.CLOSE:
                    {
                        // Resets mre and disables the page; the helix settings and MB_Mode keep
                        // their values.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 and 1 fixed, byte 2 the HELIX mode, 4–5 the speed, 8 the
                // custom-RGB flag, 9–11 R, G, B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.HELIX;
                //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HelixSpeed;
                // Little-endian speed: 513 gives byte 4 = 1 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HelixSpeed >> 8);
                //自定义灯光
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (HelixColor as System.Windows.Media.SolidColorBrush).Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (HelixColor as System.Windows.Media.SolidColorBrush).Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (HelixColor as System.Windows.Media.SolidColorBrush).Color.B;

                // Increment, then modulo 512, so the row index cycles 0..511 and 511 goes back to
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}

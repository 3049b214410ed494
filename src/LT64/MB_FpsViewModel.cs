/*
 * Keeps the FPS lighting settings in NavigationViewModel.Instance.mixButtom.fps (speed, custom-RGB
 * flag and color) and packs them into one output row for the connected device. The properties read
 * and write that shared fps record directly, so other code using it sees the same values, and each
 * write that is accepted increments newTaskID. The OPEN page command starts the page thread if
 * tPage is null, sets mre, selects the FPS mode and enables the page; CLOSE resets mre and
 * disables it. PageThread_Proc copies the current settings into row writeAddr of the active
 * connection's send buffer and then advances writeAddr.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.LT64
{
    public class MB_FpsViewModel : ViewModelBase
    {

        private static MB_FpsViewModel _Instance;
        /// <summary>
        /// Created on the first read while _Instance is null. Assigning null makes the next read
        /// build a fresh one. The public constructor still allows separate instances.
        /// </summary>
        public static MB_FpsViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_FpsViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        public MB_FpsViewModel()
        {
        }

        /// <summary>
        /// FPS流动速度
        /// </summary>
        public int FpsSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.fps.speed1;
            }
            set
            {
                // Stores the value and bumps newTaskID only when it differs from the stored speed,
                // so setting the same speed again does nothing.
                if (NavigationViewModel.Instance.mixButtom.fps.speed1 != value)
                {
                    // In an unchecked context the cast keeps only the low 16 bits: 70000 is stored
                    // as 4464, and the getter then returns 4464.
                    NavigationViewModel.Instance.mixButtom.fps.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public System.Windows.Media.SolidColorBrush FpsColor
        {
            get
            {
                // Builds a new brush from the stored r, g and b bytes on every read; no brush is
                // cached.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.fps.r, NavigationViewModel.Instance.mixButtom.fps.g, NavigationViewModel.Instance.mixButtom.fps.b));
            }
            set
            {
                // While IsEnabled is false, incoming colors are ignored and the stored color is
                // kept.
                if (IsEnabled)
                {
                    // value must be a non-null SolidColorBrush, or reading .Color through the
                    // as-cast throws. A change in any of R, G or B counts; alpha is never stored.
                    if (NavigationViewModel.Instance.mixButtom.fps.r != (value as System.Windows.Media.SolidColorBrush).Color.R || NavigationViewModel.Instance.mixButtom.fps.g != (value as System.Windows.Media.SolidColorBrush).Color.G || NavigationViewModel.Instance.mixButtom.fps.b != (value as System.Windows.Media.SolidColorBrush).Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.fps.r = (value as System.Windows.Media.SolidColorBrush).Color.R;
                        NavigationViewModel.Instance.mixButtom.fps.g = (value as System.Windows.Media.SolidColorBrush).Color.G;
                        NavigationViewModel.Instance.mixButtom.fps.b = (value as System.Windows.Media.SolidColorBrush).Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.fps.isCustomRGB;
            }
            set
            {
                // Stores the value and bumps newTaskID even when the value is unchanged.
                NavigationViewModel.Instance.mixButtom.fps.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through PageCmd with the text OPEN, so it follows the same path as an
            // explicit open.
            PageCmd.Execute(MB_FpsPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses case-insensitively, so "open" matches OPEN. A parameter that is not a string
            // becomes null, and Enum.Parse throws on null or on a name not in MB_FpsPageCmd.
            switch ((MB_FpsPageCmd)Enum.Parse(typeof(MB_FpsPageCmd), parameter as string, true))
            {
                case MB_FpsPageCmd.OPEN:
                    {
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.FPS;
                        newTaskID++;
                        // IsEnabled is set last, so the FpsColor setter accepts colors only after
                        // the mode and task id have been updated.
                        IsEnabled = true;
                    }
                    break;
                case MB_FpsPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 and 1 are fixed, byte 2 is the FPS mode, 4–5 the speed, 8
                // the custom-RGB flag, and 9–11 the color. Bytes 3, 6 and 7 are not assigned here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.FPS;
                //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)FpsSpeed;
                // The speed goes low byte first: 300 gives byte 4 = 44 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(FpsSpeed >> 8);
                //自定义灯光
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (FpsColor as System.Windows.Media.SolidColorBrush).Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (FpsColor as System.Windows.Media.SolidColorBrush).Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (FpsColor as System.Windows.Media.SolidColorBrush).Color.B;
                
                // Moves to the next row and wraps at 512: from 511 the increment gives 512, and
                // the modulo brings it back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}

/*
 * Keeps the gradient speed in NavigationViewModel.Instance.mixButtom.gradient and writes it,
 * together with the current mixButtom.mode, into the active connection's send buffer. The OPEN
 * page command starts the page thread if tPage is null, sets mre, selects the GRADIENT mode and
 * enables the page; CLOSE resets mre and disables it. This mode has no color or custom-RGB
 * setting.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.LT64
{
    public class MB_GradientViewModel : ViewModelBase
    {

        private static MB_GradientViewModel _Instance;
        /// <summary>
        /// Lazily created shared instance. Setting it to null makes the next read construct a new
        /// one.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_GradientViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        public MB_GradientViewModel()
        {
        }

        /// <summary>
        /// 渐变流动速度
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                // Only a different value is stored and bumps newTaskID.
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    // The cast keeps the low 16 bits, so -1 is stored as 65535.
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_GradientPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. A null or non-string parameter, or an unknown name, makes
            // Enum.Parse throw.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), parameter as string, true))
            {
                case MB_GradientPageCmd.OPEN:
                    {
                        // Creates the page thread only while tPage is null, so reopening reuses
                        // it.
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.GRADIENT;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_GradientPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With no connection index (-1), the call does nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 takes mixButtom.mode instead of a fixed MB_MODE_CMD value, so it carries
                // whatever mode that record holds when the row is built.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                // Low byte first: a speed of 1000 gives byte 4 = 232 and byte 5 = 3. Only bytes 0,
                // 1, 2, 4 and 5 are assigned in this mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);
                // Advances to the next of 512 rows, so 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}

/*
 * Keeps the gradient mode's speed in NavigationViewModel.Instance.mixButtom.gradient and queues it
 * as one row in the connected device's send buffer. Loading the view sends "OPEN" through PageCmd.
 * That starts the page thread on first use, sets mre, stores GRADIENT in MB_Mode, bumps newTaskID
 * and enables the page, while "CLOSE" resets mre and disables it. PageThread_Proc fills the row at
 * writeAddr and advances it modulo 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.M96F
{
    public class MB_GradientViewModel : Helpers.ViewModelBase
    {
        private static MB_GradientViewModel instance;
        public static MB_GradientViewModel Instance
        {
            get { if (instance == null) instance = new MB_GradientViewModel(); return instance; }
            set { instance = value; }
        }
        /// <summary>
        /// The ushort field truncates whatever the setter casts, so -1 becomes 65535 and 70000
        /// becomes 4464. newTaskID moves only when the value differs from the stored one.
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.gradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Opening on load lets the view start the thread and switch MB_Mode without a separate
        /// command.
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
            // The parse is case-insensitive. A null or non-string parameter, or a name outside
            // MB_GradientPageCmd, throws.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), parameter as string, true))
            {
                //启用页面
                case MB_GradientPageCmd.OPEN:

                    // Reopening reuses the existing thread, because PageThreadInit(30) runs only
                    // while tPage is null.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;

                    newTaskID++;

                    IsEnabled = true;
                    break;

                //关闭页面
                case MB_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 leaves the buffer untouched.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                // Byte 2 is copied from mixButtom.mode instead of a fixed MB_MODE_CMD value, so it
                // carries whatever mode is stored there when the row is built.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed goes low byte first: 1000 puts 232 at index 4 and 3 at index 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                // Only indices 0, 1, 2, 4 and 5 of the row are written. Once row 511 is filled,
                // writeAddr wraps to 0 and older rows get overwritten.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

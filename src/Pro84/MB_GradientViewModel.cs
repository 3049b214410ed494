/*
 * Binds the gradient lighting page to the shared speed under
 * NavigationViewModel.Instance.mixButtom.gradient. While a device is selected, it also writes that
 * speed into the device's send buffer. The setter updates the model and bumps newTaskID on change.
 * OPEN sets up the page thread, signals mre and records GRADIENT as the active mode, while CLOSE
 * resets mre. PageThread_Proc fills bytes 0 to 4 of one buffer row, then advances the write index.
 */
using Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.Pro84
{
    public class MB_GradientViewModel : ViewModelBase
    {
        #region Singleton

        private static MB_GradientViewModel _Instance;
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MB_GradientViewModel();

                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region BindingProperty

        /// <summary>
        /// Exposed as int and stored as UInt16. The cast and the newTaskID bump happen only when
        /// the value differs from the stored one.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        #endregion

        #region Command

        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(Object parameter)
        {
            // Case-insensitive parse. An unknown name throws, and a non-string parameter fails the
            // cast.
            MB_GradientPageCmd cmd = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_GradientPageCmd.OPEN:
                    // The page thread is set up only on the first OPEN, while tPage is null. Later
                    // opens just signal mre.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_GradientPageCmd.CLOSE:
                    // CLOSE undoes OPEN's mre.Set() and disables the page, but keeps MB_Mode.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion

        #region Method

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 copies mixButtom.mode from the shared model.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Speed goes low byte first into bytes 3 and 4, so 300 (0x012C) gives 0x2C then
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)GradientSpeed; //speed1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 8);//speed2
                // Increment then modulo 512 wraps writeAddr from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}

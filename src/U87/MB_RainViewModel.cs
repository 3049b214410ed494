/*
 * Backs the Rain lighting page: RainSpeed, RainColor and IsCustomRGB go straight to
 * NavigationViewModel.Instance.mixButtom.rain, and every stored change increments newTaskID.
 * LoadedCmd_Execute issues OPEN through PageCmd. OPEN starts the page thread on first use, sets
 * mre, writes 0xc to the shared MB_Mode and then sets IsEnabled, which the colour setter requires;
 * CLOSE resets mre and clears IsEnabled. PageThread_Proc turns the current values into one row of
 * the connected device's send buffer, whose write position cycles through 512 places.
 */
using System;
using System.Windows.Media;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.U87
{
    public class MB_RainViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until the first read of Instance creates it; assigning Instance replaces it.
        /// </summary>
        private static MB_RainViewModel _instance;
        public static MB_RainViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_RainViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        #region 属性

        /// <summary>
        /// 速度
        /// </summary>
        public int RainSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.speed1;
            }
            set
            {
                // The comparison happens before the UInt16 cast, so a negative value such as -1 is
                // stored as 65535 and counts as a change.
                if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rain.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public SolidColorBrush RainColor
        {
            get
            {
                // A fresh brush on each read, with alpha 255.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r, NavigationViewModel.Instance.mixButtom.rain.g, NavigationViewModel.Instance.mixButtom.rain.b));
            }
            set
            {
                // While the page is closed, colour changes are dropped.
                if (IsEnabled)
                {
                    // Writes and counts only if at least one of red, green or blue differs; alpha
                    // is never looked at.
                    if ((NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// 自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB;
            }
            set
            {
                // No equality check: every assignment increments newTaskID.
                NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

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
            // Expects the command name as a string; "OPEN" and "close" both parse because case is
            // ignored, and other names make Enum.Parse throw.
            switch ((MB_RainPageCmd)Enum.Parse(typeof(MB_RainPageCmd), (string)parameter, true))
            {
                case MB_RainPageCmd.OPEN:
                    {
                        // tPage being null means the thread has not been created yet; after that,
                        // OPEN reuses it.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // The same constant as byte 2 of the queued row.
                        NavigationViewModel.Instance.MB_Mode = 0xc;    //模式

                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_RainPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Queues a row only when conn_index is not -1. The row at writeAddr gets 8 and 5 in
            // bytes 0 and 1 and 0xc in byte 2; bytes 3, 6 and 7 are left as they were.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0xc;    //模式
                // Speed is split low byte first: 1000 (0x03E8) gives 0xE8 in byte 4 and 0x03 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RainSpeed;    //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RainSpeed >> 8);
                // The flag goes in byte 8, then red, green and blue in bytes 9 to 11, each read
                // through a new RainColor brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;    //是否自定义颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RainColor.Color.R;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RainColor.Color.G;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RainColor.Color.B;    //颜色
                // Increment then modulo keeps the index in 0 to 511, so after row 511 the next row
                // written is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

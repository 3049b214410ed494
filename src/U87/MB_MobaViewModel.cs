/*
 * Backs the Moba lighting page without keeping settings of its own: speed, colour and the
 * custom-colour flag are read and written straight through
 * NavigationViewModel.Instance.mixButtom.moba, and each stored change increments newTaskID.
 * LoadedCmd_Execute issues OPEN through PageCmd. OPEN starts the page thread on first use, sets
 * mre, writes 0x15 into the shared MB_Mode and only then sets IsEnabled; CLOSE resets mre and
 * clears IsEnabled. PageThread_Proc packs the current values into one row of the connected
 * device's send buffer and moves its write position on.
 */
using System;
using System.Windows.Media;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.U87
{
    public class MB_MobaViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance while null; the public setter can replace it, and
        /// assigning null makes the next read build a new one.
        /// </summary>
        private static MB_MobaViewModel _instance;
        public static MB_MobaViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_MobaViewModel();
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
        public int MobaSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.moba.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.moba.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so in the default unchecked context
                    // 70000 is stored as 4464, and setting 70000 again still counts as a change.
                    NavigationViewModel.Instance.mixButtom.moba.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public SolidColorBrush MobaColor
        {
            get
            {
                // Builds a new brush from the stored channels on every read; alpha is always 255
                // because FromRgb takes no alpha.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.moba.r, NavigationViewModel.Instance.mixButtom.moba.g, NavigationViewModel.Instance.mixButtom.moba.b));
            }
            set
            {
                // Colour changes are dropped while the page is closed; IsEnabled becomes true only
                // as the last step of OPEN.
                if (IsEnabled)
                {
                    // Only red, green and blue are compared and stored, so a brush that differs
                    // only in alpha changes nothing.
                    if ((NavigationViewModel.Instance.mixButtom.moba.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.moba.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.moba.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.moba.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.moba.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.moba.b = value.Color.B;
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
                return NavigationViewModel.Instance.mixButtom.moba.isCustomRGB;
            }
            set
            {
                // Unlike speed and colour, this setter does not compare first, so assigning the
                // current flag still increments newTaskID.
                NavigationViewModel.Instance.mixButtom.moba.isCustomRGB = value;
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
            // The parameter must be a string naming an enum member; case is ignored, so "open"
            // works, and Enum.Parse throws for any other name.
            switch ((MB_MobaPageCmd)Enum.Parse(typeof(MB_MobaPageCmd), (string)parameter, true))
            {
                case MB_MobaPageCmd.OPEN:
                    {
                        // The thread is created only once, with argument 30; later OPENs reuse it
                        // and just set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MB_Mode = 0x15;    //模式

                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_MobaPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued when conn_index is -1. The row at writeAddr gets 8, 5 and 0x15 in
            // bytes 0 to 2, speed in 4 and 5, the flag in 8 and red, green, blue in 9 to 11; bytes
            // 3, 6 and 7 keep whatever that row held before.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x15;    //模式
                // Low byte first: a speed of 300 (0x012C) puts 0x2C in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)MobaSpeed;    //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(MobaSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;    //是否自定义颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MobaColor.Color.R;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = MobaColor.Color.G;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = MobaColor.Color.B;    //颜色
                // Increment then remainder keeps writeAddr in 0 to 511: from 511 it becomes 512
                // and then 0, so the first row is written again.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

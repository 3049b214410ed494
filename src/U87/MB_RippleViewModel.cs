/*
 * Backs the Ripple lighting page by exposing NavigationViewModel.Instance.mixButtom.ripple as
 * speed, colour and custom-colour properties, with each stored change incrementing newTaskID.
 * LoadedCmd_Execute issues OPEN through PageCmd. OPEN creates the page thread if tPage is null,
 * sets mre, stores MB_MODE_CMD.RIPPLE in the shared MB_Mode and only then sets IsEnabled; CLOSE
 * resets mre and clears IsEnabled. The colour setter does nothing unless IsEnabled is true.
 * PageThread_Proc writes the settings as one row into the connected device's send buffer.
 */
using System;
using System.Windows.Media;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.U87
{
    public class MB_RippleViewModel : ViewModelBase
    {
        /// <summary>
        /// Built lazily by the Instance getter; the setter may replace it.
        /// </summary>
        private static MB_RippleViewModel _instance;
        public static MB_RippleViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_RippleViewModel();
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
        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set
            {
                // An unchanged speed is ignored; otherwise the value is cast to UInt16 and only
                // its low 16 bits are kept.
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public SolidColorBrush RippleColor
        {
            get
            {
                // Reads the three bytes into a new brush every time; alpha is always 255.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.ripple.r, NavigationViewModel.Instance.mixButtom.ripple.g, NavigationViewModel.Instance.mixButtom.ripple.b));
            }
            set
            {
                // Guarded by IsEnabled, so a colour set before OPEN completes or after CLOSE is
                // lost rather than stored.
                if (IsEnabled)
                {
                    // Alpha plays no part; a brush whose RGB matches the stored bytes leaves
                    // newTaskID unchanged.
                    if ((NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;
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
                return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB;
            }
            set
            {
                // Always counts as a change, even when the flag is given its current value.
                NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value;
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
            // (string)parameter throws for a non-string argument, and Enum.Parse throws for a name
            // that is not a member; letter case does not matter.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            // Only the first OPEN creates the thread, with argument 30.
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // This sets MB_Mode; the report below always carries 8 in byte 2.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;    //模式

                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_RipplePageCmd.CLOSE:
                    {
                        // Resetting mre and clearing IsEnabled is all CLOSE does; tPage and the
                        // stored settings remain.
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No row is produced while conn_index is -1. Bytes 0 and 1 are the fixed 8 and 5 used
            // by every page here.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 is this page's constant 8, not read from the shared mixButtom.mode.
                // Bytes 3, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 8;    //模式
                // Low byte of the speed first: 258 (0x0102) puts 2 in byte 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RippleSpeed;    //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RippleSpeed >> 8);
                // Colour goes to bytes 9 to 11 and the flag to byte 8; writing byte 8 after the
                // colours makes no difference, as all of them land in the same row before
                // writeAddr moves.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RippleColor.Color.R;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RippleColor.Color.G;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RippleColor.Color.B;    //颜色
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;    //是否自定义颜色
                // Advances to the next of 512 positions, wrapping 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

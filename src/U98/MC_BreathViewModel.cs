/*
 * Holds the breathing lighting settings for a WPF page and queues them to the connected device.
 * Speed, colour and the custom-colour flag are read from and written to the breath entry of
 * NavigationViewModel.Instance.mixCircle, and changes increment newTaskID. OPEN creates the page
 * thread the first time, sets mre, selects BREATH and enables the page. CLOSE resets mre and
 * clears IsEnabled. PageThread_Proc serialises the current values into the next row of the active
 * connection's send buffer.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.U98;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.U98
{
    public class MC_BreathViewModel : ViewModelBase
    {
        private static MC_BreathViewModel _instance;

        /// <summary>
        /// Created on first read; the setter swaps in whatever instance is assigned.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BreathViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
		/// 呼吸模式下的速度滑块
		/// </summary>
		public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    // The cast wraps anything outside 0 to 65535, so -1 is stored as 65535.
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (ushort)value;

                    newTaskID++;
                }
            }
        }

        /// <summary>
		/// 呼吸的颜色
		/// </summary>
		public SolidColorBrush BreathColor
        {
            get
            {
                // Color.FromRgb gives full alpha, so the brush is opaque whatever alpha was set.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r,
                    NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
            }

            set
            {
                // A null value throws here before anything is stored. Only the three colour
                // channels take part in the comparison.
                if (NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;

                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 是否使用自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
            }

            set
            {
                // The flag is written and newTaskID incremented on every set, even with an
                // unchanged value.
                NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value;

                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_BreathPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. Strings naming no member throw, and a parsed member other
            // than CLOSE or OPEN does nothing.
            switch (((MC_BreathPageCmd)(Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true))))
            {
                case MC_BreathPageCmd.CLOSE:
                    // The thread is not stopped and tPage remains, so OPEN only has to set mre
                    // again.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MC_BreathPageCmd.OPEN:
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                ref USBLib.UsbDevice.DataBuffer sendData = ref NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf;

                // Bytes 2, 6 and 7 stay as the row previously held them.
                sendData.data[sendData.writeAddr, 0] = 0x08;
                sendData.data[sendData.writeAddr, 1] = 0x0B;

                sendData.data[sendData.writeAddr, 3] = (byte)MC_MODE_CMD.BREATH;
                //速度
                sendData.data[sendData.writeAddr, 4] = (byte)BreathSpeed;
                // Low byte first: a speed of 1000 gives 232 in byte 4 and 3 in byte 5.
                sendData.data[sendData.writeAddr, 5] = (byte)(BreathSpeed >> 8);
                //变色光相关设置
                sendData.data[sendData.writeAddr, 8] = IsCustomRGB;
                sendData.data[sendData.writeAddr, 9] = BreathColor.Color.R;
                sendData.data[sendData.writeAddr, 10] = BreathColor.Color.G;
                sendData.data[sendData.writeAddr, 11] = BreathColor.Color.B;

                sendData.writeAddr++;
                // Wrapping at 512 means row 511 is followed by row 0.
                sendData.writeAddr %= 512;
            }
        }

    }
}

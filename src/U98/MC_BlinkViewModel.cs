/*
 * Holds the blink lighting settings for a WPF page and queues them to the connected device. Speed,
 * colour and the custom-colour flag are stored in the blink entry of
 * NavigationViewModel.Instance.mixCircle, so other code reading that entry sees the same values.
 * OPEN creates the page thread once, sets mre, selects BLINK and increments newTaskID. CLOSE
 * resets mre and clears IsEnabled. PageThread_Proc copies the current values into one send-buffer
 * row per call.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.U98;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.U98
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        private static MC_BlinkViewModel _instance;

        /// <summary>
        /// Lazily created on first read; assigning replaces the shared instance.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BlinkViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
		/// 速度滑块
		/// </summary>
		public int BlinkSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.blink.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    // The check compares the int before the cast, so an out-of-range value such as
                    // 65537 is stored as 1.
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;

                    newTaskID++;
                }
            }
        }

        /// <summary>
		/// 闪烁的颜色
		/// </summary>
		public SolidColorBrush BlinkColor
        {
            get
            {
                // A new brush is built from the stored bytes on every read.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r,
                    NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            }

            set
            {
                // Only RGB is compared, so a colour that differs only in alpha counts as unchanged
                // and leaves newTaskID alone.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;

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
                return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            }

            set
            {
                // Stored as given with no range check, and newTaskID increments even when the
                // value repeats.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;

                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load reuses the OPEN path of PageCmd_Execute.
            PageCmd.Execute(MC_BlinkPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive. A name with no matching member throws, and a parsed
            // member other than CLOSE or OPEN falls through.
            switch (((MC_BlinkPageCmd)(Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true))))
            {
                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MC_BlinkPageCmd.OPEN:
                    if (tPage == null)
                    {
                        // Called only while tPage is null, so later opens reuse the thread.
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.BLINK;
                    newTaskID++;
                    IsEnabled = true;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The ref local makes the row writes and writeAddr++ land in the connection's
                // sendBuf.
                ref USBLib.UsbDevice.DataBuffer sendData = ref NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf;

                sendData.data[sendData.writeAddr, 0] = 0x08;
                sendData.data[sendData.writeAddr, 1] = 0x0B;

                sendData.data[sendData.writeAddr, 3] = (byte)MC_MODE_CMD.BLINK;
                //速度
                sendData.data[sendData.writeAddr, 4] = (byte)BlinkSpeed;
                // Speed goes low byte then high byte: 258 gives 2 and 1.
                sendData.data[sendData.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                //变色光相关设置
                sendData.data[sendData.writeAddr, 8] = IsCustomRGB;
                // Each BlinkColor read builds its own brush, but all three reads give the same
                // stored bytes.
                sendData.data[sendData.writeAddr, 9] = BlinkColor.Color.R;
                sendData.data[sendData.writeAddr, 10] = BlinkColor.Color.G;
                sendData.data[sendData.writeAddr, 11] = BlinkColor.Color.B;

                sendData.writeAddr++;
                // Row index wraps at 512, so row 511 is followed by row 0.
                sendData.writeAddr %= 512;
            }
        }

    }
}

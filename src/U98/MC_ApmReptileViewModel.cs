/*
 * Holds the APM reptile lighting settings for a WPF page and queues them to the connected device.
 * Each property reads and writes the apm_reptile entry of NavigationViewModel.Instance.mixCircle,
 * so the values live in that shared state, and accepted changes increment newTaskID. OPEN, sent
 * directly or through LoadedCmd_Execute, calls PageThreadInit(30) only while tPage is null, then
 * sets mre and selects APM_REPTILE as MC_Mode. CLOSE only resets mre and clears IsEnabled.
 * PageThread_Proc packs mode, speed and colour into the next row of the connection's send buffer.
 */
using RenraDex.Helpers;
using RenraDex.Keyboard.U98;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.U98
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        private static MC_ApmReptileViewModel _instance;

        /// <summary>
        /// Created on first read; the setter can replace it, and later reads return the
        /// replacement.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmReptileViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
		/// 爬行的速度滑块
		/// </summary>
		public int ApmReptileSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    // The ushort cast wraps values outside 0 to 65535, so 70000 is stored as 4464.
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;

                    newTaskID++;
                }
            }
        }

        /// <summary>
		/// 爬行的颜色
		/// </summary>
		public SolidColorBrush ApmReptileColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r,
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }

            set
            {
                // Only R, G and B are compared and stored, so the alpha of the incoming colour is
                // dropped, and the getter hands back an opaque brush.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;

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
                return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            }

            set
            {
                // Unlike the speed and colour setters, this increments newTaskID even when the
                // value is unchanged.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;

                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_ApmReptilePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" also matches. A non-string parameter or a name
            // with no matching member throws, and a parsed member other than CLOSE or OPEN does
            // nothing.
            switch (((MC_ApmReptilePageCmd)(Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true))))
            {
                case MC_ApmReptilePageCmd.CLOSE:
                    // tPage is kept, so a later OPEN skips PageThreadInit and only sets mre again.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MC_ApmReptilePageCmd.OPEN:
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.APM_REPTILE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The ref alias makes the row writes and the writeAddr update act on the
                // connection's own sendBuf.
                ref USBLib.UsbDevice.DataBuffer sendData = ref NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf;

                // Bytes 2, 6 and 7 are not written, so they keep whatever that row held before.
                sendData.data[sendData.writeAddr, 0] = 0x08;
                sendData.data[sendData.writeAddr, 1] = 0x0B;

                sendData.data[sendData.writeAddr, 3] = (byte)MC_MODE_CMD.APM_REPTILE;
                //速度
                sendData.data[sendData.writeAddr, 4] = (byte)ApmReptileSpeed;
                // Speed is split low byte first: 300 puts 44 in byte 4 and 1 in byte 5.
                sendData.data[sendData.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                //变色光相关设置
                sendData.data[sendData.writeAddr, 8] = IsCustomRGB;
                sendData.data[sendData.writeAddr, 9] = ApmReptileColor.Color.R;
                sendData.data[sendData.writeAddr, 10] = ApmReptileColor.Color.G;
                sendData.data[sendData.writeAddr, 11] = ApmReptileColor.Color.B;

                sendData.writeAddr++;
                // The row index wraps at 512, so after row 511 the next packet overwrites row 0.
                sendData.writeAddr %= 512;
            }
        }

    }
}

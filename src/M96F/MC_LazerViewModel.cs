/*
 * Exposes the lazer effect's speed, colour and custom-colour flag as properties that read and
 * write the lazer entry of NavigationViewModel.Instance.mixCircle directly, bumping newTaskID on
 * change. The Open command runs PageThreadInit once, sets mre, selects LAZER as the shared MC_Mode
 * and enables the page. Close resets mre and disables the page. PageThread_Proc copies the current
 * values into the next row of the selected connection's HID send buffer and advances that buffer's
 * 512-row write index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    public class MC_LazerViewModel : ViewModelBase
    {
        private static MC_LazerViewModel _instance = null;
        /// <summary>
        /// Lazily created on the first read. The setter can swap in another instance for later
        /// readers.
        /// </summary>
        public static MC_LazerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_LazerViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// 速度 
        /// </summary>
        public int LazerSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.lazer.speed1;
            }
            set
            {
                // The stored UInt16 is widened to int for the comparison, so assigning the current
                // speed leaves newTaskID alone.
                if (NavigationViewModel.Instance.mixCircle.lazer.speed1 != value)
                {
                    // Values outside 0 to 65535 keep only their low 16 bits under the default
                    // unchecked cast; -1 becomes 65535.
                    NavigationViewModel.Instance.mixCircle.lazer.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }



        /// <summary>
        /// 颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush LazerColor
        {
            get
            {
                // A new brush is built per read from the three stored bytes, opaque because
                // FromRgb sets alpha to 255.
                return new System.Windows.Media.SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.lazer.r,
                    NavigationViewModel.Instance.mixCircle.lazer.g,
                    NavigationViewModel.Instance.mixCircle.lazer.b));
            }
            set
            {
                // Alpha is neither compared nor stored. Setting null throws when value.Color is
                // read.
                if (NavigationViewModel.Instance.mixCircle.lazer.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.lazer.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.lazer.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.lazer.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.lazer.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.lazer.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 是否自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB;
            }
            set
            {
                // No equality check here: every assignment, even of the same byte, bumps
                // newTaskID.
                NavigationViewModel.Instance.mixCircle.lazer.isCustomRGB = value;
                newTaskID++;
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            // Opening on load reuses the page command path with "Open", which the case-insensitive
            // parse turns into OPEN.
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // A parameter that is not a string fails the cast, and a name outside MC_LazerPageCmd
            // makes Enum.Parse throw.
            MC_LazerPageCmd type = (MC_LazerPageCmd)Enum.Parse(typeof(MC_LazerPageCmd), (string)parameter, true);
            switch (type)
            {
                case MC_LazerPageCmd.OPEN:
                    {
                        // Only the first Open calls PageThreadInit. Close keeps tPage, so later
                        // Opens only set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();


                        // Shared with the other mode pages, which each write their own MC_MODE_CMD
                        // value.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.LAZER;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MC_LazerPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With no selected connection (conn_index -1) the method writes nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The row at writeAddr gets 8 and 11 in bytes 0 and 1, as on the other mode pages,
                // and 12 in byte 3, the value that differs per mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 12;

                // Low byte then high byte: a speed of 513 (0x0201) gives byte 4 = 1 and byte 5 =
                // 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)LazerSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(LazerSpeed >> 8);

                // Bytes 8 to 11 carry the custom flag followed by R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = LazerColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = LazerColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = LazerColor.Color.B;
                // The write index moves on only once the row is filled, and the modulo wraps it
                // from 512 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

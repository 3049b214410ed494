/*
 * Binds the horse effect's speed, colour and custom-colour flag straight onto the horse entry of
 * NavigationViewModel.Instance.mixCircle, keeping no copy of its own, and bumps newTaskID when
 * they change. Opening the page runs PageThreadInit once, sets mre, makes HORSE the shared MC_Mode
 * and enables the page. Closing resets mre and disables the page. PageThread_Proc packs the
 * current values into the next row of the selected connection's HID send buffer and advances the
 * write index around 512 rows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    public class MC_HorseViewModel : ViewModelBase
    {
        private static MC_HorseViewModel _instance = null;
        /// <summary>
        /// Built on the first read and shared by all callers until the setter replaces it.
        /// </summary>
        public static MC_HorseViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_HorseViewModel();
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
        public int HorseSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.horse.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.horse.speed1 != value)
                {
                    // The cast keeps the low 16 bits in the default unchecked context, so 70000 is
                    // stored as 4464.
                    NavigationViewModel.Instance.mixCircle.horse.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }



        /// <summary>
        /// 颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush HorseColor
        {
            get
            {
                // Each read builds a new brush, with alpha fixed at 255 by FromRgb.
                return new System.Windows.Media.SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.horse.r,
                    NavigationViewModel.Instance.mixCircle.horse.g,
                    NavigationViewModel.Instance.mixCircle.horse.b));
            }
            set
            {
                // Only R, G and B are compared and stored, so a half-transparent brush reads back
                // opaque. A null brush throws at value.Color.
                if (NavigationViewModel.Instance.mixCircle.horse.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.horse.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.horse.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.horse.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.horse.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.horse.b = value.Color.B;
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
                return NavigationViewModel.Instance.mixCircle.horse.isCustomRGB;
            }
            set
            {
                // Unlike speed and colour, this setter writes and bumps newTaskID even when the
                // value is unchanged.
                NavigationViewModel.Instance.mixCircle.horse.isCustomRGB = value;
                newTaskID++;
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an MC_HorsePageCmd member in any letter case,
            // such as "Open" from LoadedCmd_Execute. Any other input makes the cast or Enum.Parse
            // throw.
            MC_HorsePageCmd type = (MC_HorsePageCmd)Enum.Parse(typeof(MC_HorsePageCmd), (string)parameter, true);
            switch (type)
            {
                case MC_HorsePageCmd.OPEN:
                    {
                        // PageThreadInit runs only while tPage is null, so reopening after Close
                        // reuses the existing tPage.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();


                        // Each mode page writes its own value here, so the page opened last
                        // decides the mode.
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.HORSE;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MC_HorsePageCmd.CLOSE:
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
            // A conn_index of -1 means no connection is selected, and then nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // One row, picked by writeAddr, is filled byte by byte. Bytes 0 and 1 match the
                // other mode pages, and byte 3 is the per-mode value, 13 here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 13;

                // Speed is split low byte first: 300 (0x012C) gives byte 4 = 44 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)HorseSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(HorseSpeed >> 8);

                // Bytes 8 to 11 hold the custom flag and then R, G and B, each read from a freshly
                // built brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = HorseColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = HorseColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = HorseColor.Color.B;
                // The index advances only after the row is complete, then wraps: 511 becomes 512
                // and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

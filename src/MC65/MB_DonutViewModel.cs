/*
 * Holds the donut settings (speed, a custom-RGB style byte and an RGB colour) and packs them into
 * rows of a HID send buffer. Every property reads and writes straight through to
 * NavigationViewModel.Instance.mixButtom.donut, so there is no local copy to keep in sync, and
 * each stored change increments newTaskID. Loading the view issues OPEN, which starts the page
 * thread once, sets mre, switches MB_Mode to DONUT and enables colour edits; CLOSE resets mre and
 * disables them again. PageThread_Proc writes the current values into the next buffer row whenever
 * a connection is selected.
 */
using System;

namespace RenraDex.Keyboard.MC65
{
    public class MB_DonutViewModel : Helpers.ViewModelBase
    {
        private static MB_DonutViewModel _instance = null;
        /// <summary>
        /// Created lazily on first read; assigning null makes the next read build a fresh instance,
        /// and assigning another object replaces the shared one.
        /// </summary>
        public static MB_DonutViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MB_DonutViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }




        /// <summary>
        /// 旋转速度 (0~100%)
        /// </summary>
        public int DonutSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.speed1;
            }
            set
            {
                // Only a different value is stored and counted, so setting the same speed again
                // does not bump newTaskID; the int is narrowed to ushort to fit speed1.
                if (NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// RGB 颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush DonutColor
        {
            get
            {
                // Builds a new brush on every read from the three stored channels; Color.FromRgb
                // sets alpha to 255, so an incoming brush's alpha is never kept.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r,
                    NavigationViewModel.Instance.mixButtom.donut.g, NavigationViewModel.Instance.mixButtom.donut.b));
            }
            set
            {
                // Colour edits are ignored until OPEN has set IsEnabled and again after CLOSE;
                // only R, G and B are compared, so a brush differing only in alpha changes
                // nothing.
                if (IsEnabled)
                    if (NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R
                    || NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.donut.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.donut.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.donut.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// RGB 灯效样式
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB;
            }
            set
            {
                // Unlike the other setters, this stores the value and increments newTaskID even
                // when it is unchanged.
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                newTaskID++;
            }
        }
        


        #region 继承 Command_Proc

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the view drives the same path as an explicit page command, using
            // MB_DonutPageCmd.OPEN.ToString() as the command string.
            PageCmd.Execute(MB_DonutPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses case-insensitively, so "open" matches OPEN; a non-string parameter fails the
            // cast and an unknown name makes Enum.Parse throw, while a parsed value other than
            // OPEN or CLOSE falls through the switch and does nothing.
            MB_DonutPageCmd donutPageCmd = (MB_DonutPageCmd)Enum.Parse(typeof(MB_DonutPageCmd), (string)parameter, true);
            switch (donutPageCmd)
            {
                case MB_DonutPageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN; later opens skip this
                        // and just set mre again.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.DONUT;
                        newTaskID++;
                        // IsEnabled is set last, so the DonutColor setter starts accepting edits
                        // only after the mode switch and counter bump.
                        IsEnabled = true;
                        break;
                    }
                case MB_DonutPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }

        #endregion


        #region 继承 ViewModelBase._Thread

        public override void PageThread_Proc()
        {
            // With conn_index at -1 no row is written, since there is no fastConnList entry to
            // index.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the row at writeAddr of the 2-D send buffer: columns 0 to 2 take fixed
                // bytes, 4 and 5 the speed, 8 the style byte and 9 to 11 the colour channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                /* mode */
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x13;
                /* speed1 */
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)DonutSpeed;
                // Speed goes low byte first: DonutSpeed 300 (0x012C) puts 0x2C in column 4 and
                // 0x01 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(DonutSpeed >> 8);

                // * 2022.04.06 Wheel 中色环部分的 rgb 自定义数据  

                /* isCustomRGB */
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // * 指定颜色 
                /* r_part */
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = DonutColor.Color.R;
                /* g_part */                                                                                                 
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = DonutColor.Color.G;
                /* b_part */                                                                                                 
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = DonutColor.Color.B;

                // Advancing then wrapping keeps writeAddr in 0..511, so the buffer is reused as a
                // 512-row ring: 511 becomes 512, then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}

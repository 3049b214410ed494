/*
 * Lets a view edit the speed, colour and custom-colour flag of the rain effect, all stored in
 * NavigationViewModel.Instance.mixButtom.rain, and queues them for the device. Opening through
 * PageCmd_Execute starts or resumes the page worker, records RAIN as the shared MB_Mode and
 * enables the page; closing resets the signal and disables the page. The colour setter only
 * accepts changes while the page is enabled, so the order of opening and binding matters.
 * PageThread_Proc writes one record per call into the current connection's send buffer and then
 * advances its ring index. Byte 2 of that record is a fixed 12 instead of MB_Mode.
 */
using System;


using System.Windows.Media;//solidcolorbrush namespace
using static System.Windows.Forms.DataFormats;

namespace RenraDex.Keyboard.SK75
{
    public class MB_RainViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Holds the single shared instance, which is created on the first read of Instance.
        /// </summary>
        private static MB_RainViewModel _Instance = null;

        public static MB_RainViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_RainViewModel(); return _Instance; }
            set
            {
                // Assigning a new instance leaves mixButtom.rain as it is, so the new instance
                // shows the same stored values.
                _Instance = value;
            }
        }

        /// <summary>
        /// The speed is exposed as Int32 but stored in a UInt16 field.
        /// </summary>
        public Int32 RainSpeed
        {
            get {
                return NavigationViewModel.Instance.mixButtom.rain.speed1;             
            }
            set
            {
                // The comparison is made on the Int32 before narrowing. Setting 70000 stores 70000
                // mod 65536 = 4464, and setting 65536 stores 0.
                if (NavigationViewModel.Instance.mixButtom.rain.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.rain.speed1 = (UInt16)value;
                    // The setter bumps newTaskID only when the value differs.
                    newTaskID++;
                }
            }
        }

        //为颜色构建属性
        public SolidColorBrush RainColor
        {
            get
            {
                // A fresh brush is created on each read from the stored RGB bytes, always fully
                // opaque.
                return new SolidColorBrush
                    (System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.rain.r, NavigationViewModel.Instance.mixButtom.rain.g, NavigationViewModel.Instance.mixButtom.rain.b));
            }
            set
            {
                // While the page is closed (IsEnabled false), any colour written through this
                // setter is dropped without notice. A binding that pushes a value before OPEN sets
                // IsEnabled therefore has no effect.
                if (IsEnabled)
                {
                    // Only the RGB channels are compared, so a brush that differs only in alpha is
                    // treated as unchanged.
                    if (NavigationViewModel.Instance.mixButtom.rain.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.rain.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.rain.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rain.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rain.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rain.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public Byte IsCustomRGB  //颜色自定义标志位
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rain.isCustomRGB;
            }
            set
            {
                // The flag is stored unconditionally, and newTaskID is bumped even when the value
                // is the same.
                NavigationViewModel.Instance.mixButtom.rain.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load reuses the "OPEN" branch of PageCmd_Execute.
            PageCmd.Execute("OPEN");

        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an enum member, in any case. Anything else
            // throws, from the cast or from Enum.Parse.
            MB_RainPageCmd act = (MB_RainPageCmd)System.Enum.Parse(typeof(MB_RainPageCmd), (string)parameter, true);
            switch (act)
            {
                case MB_RainPageCmd.OPEN:
                    {
                        // The worker is created only once; a later OPEN just signals it again
                        // through mre.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        this.mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RAIN;
                        this.newTaskID++;
                        // IsEnabled is set last, so RainColor rejects changes until the whole open
                        // sequence has run.
                        IsEnabled = true;
                        break;
                    }
                case MB_RainPageCmd.CLOSE:
                    {
                        // Resetting mre and clearing IsEnabled also makes later colour writes
                        // ignored until the next OPEN.
                        this.mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }

            }
        }

        public override void PageThread_Proc()
        {        
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (Byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                // This page writes the literal 12 into byte 2 instead of reading MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 12;
                // The speed is split little-endian across bytes 4 and 5. For example, 300 (0x012C)
                // gives 0x2C = 44 in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)RainSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(RainSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // Each read of RainColor builds a new brush, so the colour is read three times
                // here, once per channel.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.RainColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.RainColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.RainColor.Color.B;

                // The index advances only after the whole record is in place. It wraps at 512, so
                // row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


    }
}

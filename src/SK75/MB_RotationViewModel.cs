/*
 * Lets a view edit the rotation effect's speed, colour and custom-colour flag, all stored in
 * NavigationViewModel.Instance.mixButtom.rotation, and queues them for the device. PageCmd_Execute
 * opens the page by starting or resuming its worker, setting MB_Mode to ROTATION and enabling it,
 * and closes it by resetting the signal and disabling it. The colour can only change while the
 * page is enabled. PageThread_Proc then writes a record with a fixed 17 in byte 2, the speed in
 * bytes 4 and 5, the flag in byte 8 and the colour in bytes 9 to 11, and then advances the
 * buffer's ring index.
 */
using System;


using System.Windows.Media;//solidcolorbrush namespace
using static System.Windows.Forms.DataFormats;

namespace RenraDex.Keyboard.SK75
{
    public class MB_RotationViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance.
        /// </summary>
        private static MB_RotationViewModel _Instance = null;

        public static MB_RotationViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_RotationViewModel(); return _Instance; }
            set
            {
                // Replacing the instance keeps the data, since every property reads and writes
                // mixButtom.rotation directly.
                _Instance = value;
            }
        }

        /// <summary>
        /// The speed is exposed as Int32 and narrowed to UInt16 when stored.
        /// </summary>
        public Int32 RotationSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rotation.speed1;
            }
            set
            {
                // The value is compared before narrowing. For example, setting 131072 stores 0,
                // because 131072 = 2 × 65536.
                if (NavigationViewModel.Instance.mixButtom.rotation.speed1 != value)
                {
                    // Any value outside 0..65535 wraps modulo 65536 through the cast.
                    NavigationViewModel.Instance.mixButtom.rotation.speed1= (UInt16)value;
                    newTaskID++;
                }
            }
        }

        //为颜色构建属性
        public SolidColorBrush RotationColor
        {
            get
            {
                // A new brush is produced on each read, opaque because FromRgb fixes alpha at 255.
                return new SolidColorBrush
                    (System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.rotation.r, NavigationViewModel.Instance.mixButtom.rotation.g, NavigationViewModel.Instance.mixButtom.rotation.b));
            }
            set
            {
                // Writes made while IsEnabled is false are ignored entirely, so the stored colour
                // only follows the view after OPEN has run.
                if (IsEnabled)
                {
                    // Only the RGB channels are checked; alpha is discarded both here and in
                    // storage.
                    if (NavigationViewModel.Instance.mixButtom.rotation.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.rotation.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.rotation.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.rotation.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.rotation.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.rotation.b = value.Color.B;

                        // newTaskID moves only when a channel really changed.
                        newTaskID++;
                    }
                }
            }
        }

        public Byte IsCustomRGB  //颜色自定义标志位
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB;
            }
            set
            {
                // The flag is stored unconditionally, so even an unchanged value bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.rotation.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load reuses the "OPEN" command rather than repeating its steps.
            PageCmd.Execute("OPEN");

        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse is case-insensitive. Non-member names throw ArgumentException, and
            // non-string parameters throw at the cast.
            MB_RotationPageCmd act = (MB_RotationPageCmd)System.Enum.Parse(typeof(MB_RotationPageCmd), (string)parameter, true);
            switch (act)
            {
                case MB_RotationPageCmd.OPEN:
                    {
                        // The worker is created once, on the first OPEN; later opens only set mre
                        // again.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        this.mre.Set();
                        // MB_Mode is shared, so this replaces the mode set by any other effect
                        // page opened earlier.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROTATION;
                        this.newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_RotationPageCmd.CLOSE:
                    {
                        // After CLOSE, RotationColor refuses edits until the page is reopened.
                        this.mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }

            }
        }

        public override void PageThread_Proc()
        {
            // No record is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                
            // All writes target the row at the current writeAddr. Bytes 3, 6 and 7 are not written
            // here and keep their previous contents.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (Byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                // Byte 2 is the literal 17, independent of both MB_Mode and mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 17;
                // Little-endian speed: 513 (0x0201) puts 1 in byte 4 and 2 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)RotationSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(RotationSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                // Each of the three channel reads builds a separate brush from the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.RotationColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.RotationColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.RotationColor.Color.B;
                // The index advances only after the full record is written, and then wraps so that
                // 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}

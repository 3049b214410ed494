/*
 * Lets a view edit the roll effect's speed, direction, colour and custom-colour flag, all kept in
 * NavigationViewModel.Instance.mixButtom.roll, and queues them for the device. Through
 * PageCmd_Execute, "OPEN" starts or resumes the page worker, records ROLL as the shared MB_Mode
 * and enables the page, and "CLOSE" resets the signal and disables the page. Speed and colour
 * setters bump newTaskID only on a real change, while Dir and IsCustomRGB bump it on every write.
 * PageThread_Proc writes one record per call, including the direction in byte 3, which the other
 * effect pages here leave unwritten, and then advances the send buffer's ring index.
 */
using System;


using System.Windows.Media;//solidcolorbrush namespace
using static System.Windows.Forms.DataFormats;

namespace RenraDex.Keyboard.SK75
{
    public class MB_RollViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Holds the shared instance, created the first time Instance is read.
        /// </summary>
        private static MB_RollViewModel _Instance = null;

        public static MB_RollViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_RollViewModel(); return _Instance; }
            set
            {
                // A swapped-in instance still reads and writes mixButtom.roll, so the stored
                // settings carry over.
                _Instance = value;
            }
        }
        
        /// <summary>
        /// An Int32 view of the UInt16 stored in roll.speed1.
        /// </summary>
        public Int32 RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                // The comparison uses the full Int32, and the store then truncates to 16 bits. For
                // example, 65537 is stored as 1; a later set of 65537 differs from 1, so it stores
                // again and bumps newTaskID again.
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The direction byte is stored as given; this code neither checks its range nor interprets
        /// it.
        /// </summary>
        public Byte Dir  //这里是方向控制
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.dir;
            }
            set
            {
                // Every assignment bumps newTaskID, including one that repeats the current
                // direction.
                NavigationViewModel.Instance.mixButtom.roll.dir = value;
                newTaskID++;
            }
        }

        public Byte IsCustomRGB  //颜色自定义标志位
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.isCustomRGB;
            }
            set
            {
                // Like Dir, the flag is stored without comparison and always bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.roll.isCustomRGB = value;
                newTaskID++;
            }
        }

        //为颜色构建属性
        public SolidColorBrush RollColor
        {
            get
            {
                // Every read builds a new opaque brush from the three stored bytes.
                return new SolidColorBrush
                    (System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.roll.r, NavigationViewModel.Instance.mixButtom.roll.g, NavigationViewModel.Instance.mixButtom.roll.b));
            }
            set
            {
                // Colour edits made while the page is closed are silently dropped, because
                // IsEnabled only becomes true at the end of OPEN.
                if (IsEnabled)
                {
                    // A change in alpha alone does not count, since only R, G and B are compared
                    // and stored.
                    if (NavigationViewModel.Instance.mixButtom.roll.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.roll.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.roll.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.roll.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.roll.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.roll.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Load takes the same "OPEN" path that PageCmd_Execute parses.
            PageCmd.Execute("OPEN");

        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here. A name that is not a member throws ArgumentException,
            // and a non-string parameter throws InvalidCastException at the cast.
            MB_RollPageCmd act = (MB_RollPageCmd)System.Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true);
            switch (act)
            {
                case MB_RollPageCmd.OPEN:
                    {
                        // The worker is created only while tPage is null, so it is started at most
                        // once for this instance.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        this.mre.Set();
                        // This overwrites the MB_Mode left by whichever effect page was opened
                        // before.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                        this.newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_RollPageCmd.CLOSE:
                    {
                        // After CLOSE, RollColor ignores edits until the next OPEN sets IsEnabled
                        // again.
                        this.mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }

            }
        }

        public override void PageThread_Proc()
        {        
            // With conn_index -1, no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (Byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                // Byte 2 is read from mixButtom.mode, not from the MB_Mode assigned on OPEN.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Byte 3 carries Dir. It is the only effect-specific byte in this record beyond
                // speed, flag and colour.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = this.Dir;
                // The speed is sent low byte first. For example, 258 (0x0102) gives 2 in byte 4
                // and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(RollSpeed >> 8);

                // RollColor is read once per channel, and each read builds its own brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.RollColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.RollColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.RollColor.Color.B;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // The index is bumped only once all bytes of this row are set. The modulo wraps
                // 512 back to 0, so the buffer has rows 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

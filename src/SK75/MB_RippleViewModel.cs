/*
 * Lets a view edit the ripple effect's speed, colour and custom-colour flag, all stored in
 * NavigationViewModel.Instance.mixButtom.ripple, and queues them for the device. PageCmd_Execute
 * runs "OPEN" and "CLOSE": opening starts or resumes the page worker, sets MB_Mode to RIPPLE and
 * enables the page, and closing resets the signal and disables the page. Colour edits are accepted
 * only while the page is enabled. PageThread_Proc copies the current values into one row of the
 * active connection's send buffer, taking byte 2 from mixButtom.mode, and then advances the
 * buffer's ring index.
 */
using System;


using System.Windows.Media;//solidcolorbrush namespace
using static System.Windows.Forms.DataFormats;

namespace RenraDex.Keyboard.SK75
{
    public class MB_RippleViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Holds the shared instance; it stays null until the first read of Instance creates it.
        /// </summary>
        private static MB_RippleViewModel _Instance = null;

        public static MB_RippleViewModel Instance
        {
            get { if (_Instance == null) _Instance = new MB_RippleViewModel(); return _Instance; }
            set
            {
                // A replacement instance reads the same mixButtom.ripple data, because no state is
                // held in the object itself.
                _Instance = value;
            }
        }

        /// <summary>
        /// The speed is exposed as Int32 and kept as UInt16 in mixButtom.ripple.speed1.
        /// </summary>
        public Int32 RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set
            {
                // The check compares the Int32 before the cast. A value such as 65540 is stored as
                // 4, and negative values wrap too: -1 becomes 65535.
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public Byte IsCustomRGB  //颜色自定义标志位
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB;
            }
            set
            {
                // The flag is written without comparing, so every set bumps newTaskID, even a
                // repeat of the current value.
                NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value;
                newTaskID++;
            }
        }

        //为颜色构建属性
        public SolidColorBrush RippleColor
        {
            get
            {
                // The brush is rebuilt from the stored bytes on every read, with alpha fixed at
                // 255 by FromRgb.
                return new SolidColorBrush
                    (System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.ripple.r, NavigationViewModel.Instance.mixButtom.ripple.g, NavigationViewModel.Instance.mixButtom.ripple.b));
            }
            set
            {
                // While IsEnabled is false, the write is discarded and nothing is stored or
                // bumped.
                if (IsEnabled)
                {
                    // Alpha is not compared or stored; only a change in R, G or B counts.
                    if (NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page opens it through the same command string that PageCmd_Execute
            // parses.
            PageCmd.Execute("OPEN");

        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. An unknown name throws ArgumentException from Enum.Parse, and
            // a non-string parameter fails at the cast.
            MB_RipplePageCmd act = (MB_RipplePageCmd)System.Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true);
            switch (act)
            {
                case MB_RipplePageCmd.OPEN:
                    {
                        // tPage is non-null after the first open, so repeated OPEN commands never
                        // start a second worker.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }
                        this.mre.Set();
                        // Setting the shared MB_Mode replaces whatever mode the previously opened
                        // effect page stored.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                        this.newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_RipplePageCmd.CLOSE:
                    {
                        // Resetting mre and clearing IsEnabled also stop RippleColor from
                        // accepting edits until the page is opened again.
                        this.mre.Reset();
                        this.IsEnabled = false;
                        break;
                    }

            }
        }

        public override void PageThread_Proc()
        {
            // The record is skipped entirely while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (Byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;

                // Byte 2 comes from mixButtom.mode, not from MB_Mode, so the two can differ unless
                // other code keeps them in step.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed goes low byte first. For example, 1000 (0x03E8) puts 232 in byte 4 and
                // 3 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(RippleSpeed >> 8);

                // Bytes 3, 6 and 7 are never written by this method and keep whatever the row last
                // held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.RippleColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.RippleColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.RippleColor.Color.B;

                // The flag is written after the colour, but the order within a row does not
                // matter, because all of these writes use the same writeAddr.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                // The increment must stay after every byte write; moving it earlier would split
                // the record across two rows. The modulo keeps the index in 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }

    }
}

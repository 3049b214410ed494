/*
 * Exposes one effect's settings from NavigationViewModel.Instance.mixButtom.wv (speed, colour and
 * custom-colour flag) and queues them into the send buffer of the selected connection. The
 * property setters write straight into that shared structure and raise the inherited newTaskID
 * counter when a value changes. OPEN starts the page thread once, sets mre, switches MB_Mode to WV
 * and raises newTaskID. CLOSE resets mre and disables the page. PageThread_Proc packs the current
 * values into one buffer row and then advances the buffer's write index.
 */
using System;

namespace RenraDex.Keyboard.LT67
{
    public class MB_WvViewModel : Helpers.ViewModelBase
    {
        private static MB_WvViewModel instance = null;

        /// <summary>
        /// Created on first read; the setter may replace it.
        /// </summary>
        public static MB_WvViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_WvViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// The setter casts to ushort, so 65540 is stored as 4; newTaskID rises only when the value
        /// differs from the stored one.
        /// </summary>
        public int WvSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.wv.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wv.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wv.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each get builds a new brush from the stored bytes. The setter keeps only R, G and B and
        /// drops alpha.
        /// </summary>
        public System.Windows.Media.SolidColorBrush WvColor
        {
            get => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(
                NavigationViewModel.Instance.mixButtom.wv.r,
                NavigationViewModel.Instance.mixButtom.wv.g,
                NavigationViewModel.Instance.mixButtom.wv.b));
            set
            {
                // While the page is disabled, colour writes are ignored and newTaskID is left
                // alone.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R) ||
                        (NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G) ||
                        (NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// This setter writes and raises newTaskID even when the value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixButtom.wv.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A name that matches no member throws ArgumentException.
            MB_WvPageCmd action = (MB_WvPageCmd)System.Enum.Parse(typeof(MB_WvPageCmd), (string)parameter, true);

            switch (action)
            {
                case MB_WvPageCmd.OPEN:
                    {
                        // tPage stays set after the first OPEN, so the page thread is created once
                        // and later OPENs only set mre again.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();

                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WV;
                        newTaskID++;

                        IsEnabled = true;
                        break;
                    }
                case MB_WvPageCmd.CLOSE:
                    {
                        mre.Reset();

                        IsEnabled = false;
                        break;
                    }
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no connection is selected, and then nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the row at writeAddr with fixed bytes in slots 0 to 2, then the settings;
                // slots 3, 6 and 7 keep whatever the row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x10;
                // Speed goes low byte first: a WvSpeed of 300 (0x012C) puts 0x2C in slot 4 and
                // 0x01 in slot 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WvSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(WvSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WvColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WvColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WvColor.Color.B;
                // The row is fully written before writeAddr moves. The modulo makes a 512-row
                // ring, so 511 advances to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Edits the breath lighting mode, whose settings live in
 * NavigationViewModel.Instance.mix_buttom.breath rather than in this class. The speed, color and
 * custom-RGB setters write straight into that shared object and increment newTaskID. OPEN starts
 * the base-class page thread on first use, sets its event, switches NavigationViewModel's MB_Mode
 * to breath and also increments newTaskID; CLOSE resets the event. PageThread_Proc packs the
 * speed, the flag and the color from the same object into one slot of the connected device's send
 * buffer.
 */
using Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class MB_BreathViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the setter can replace it.
        /// </summary>
        private static MB_BreathViewModel _instance;
        public static MB_BreathViewModel Instance {
            get
            {
                if (_instance == null)
                {

                    _instance = new MB_BreathViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// The getter widens the stored ushort, while the setter compares before narrowing. An
        /// out-of-range value such as 65536 therefore counts as a change from 0, yet it stores 0
        /// and still increments newTaskID.
        /// </summary>
        public int BreathSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.breath.speed1;
            }

            set
            {
                if (NavigationViewModel.Instance.mix_buttom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.breath.speed1 = (ushort)value;
                    this.newTaskID++;
                }
            }
        }

        public SolidColorBrush BreathColor
        {
            // A new brush is built from the stored r, g and b on every read, so changing a
            // returned brush does not alter the stored color.
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mix_buttom.breath.r, NavigationViewModel.Instance.mix_buttom.breath.g, NavigationViewModel.Instance.mix_buttom.breath.b));
            }

            set
            {
                // Color changes are dropped while the page is not enabled; otherwise newTaskID
                // moves only when at least one channel differs.
                if (this.IsEnabled)
                {
                    if (NavigationViewModel.Instance.mix_buttom.breath.r != value.Color.R || NavigationViewModel.Instance.mix_buttom.breath.g != value.Color.G || NavigationViewModel.Instance.mix_buttom.breath.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mix_buttom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mix_buttom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mix_buttom.breath.b = value.Color.B;

                        this.newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mix_buttom.breath.isCustomRGB;
            }
            set
            {
                // This setter increments newTaskID even when the value is unchanged.
                NavigationViewModel.Instance.mix_buttom.breath.isCustomRGB = value;

                this.newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(Resource.CommandParameter_Open);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MB_BreathPageCmd pageCmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);

            switch (pageCmd)
            {
                case MB_BreathPageCmd.OPEN:
                    {

                        // The page thread is created once; later OPENs only set the event again.
                        if (this.tPage == null)
                        {
                            this.PageThreadInit(30);
                        }

                        this.mre.Set();

                        // Switching MB_Mode and incrementing newTaskID happen on every OPEN, not
                        // only when a setting differs.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;

                        this.newTaskID++;

                        this.IsEnabled = true;
                        break;
                    }
                case MB_BreathPageCmd.CLOSE:
                    {

                        // CLOSE resets the event and keeps tPage, so the next OPEN does not create
                        // another thread.
                        this.mre.Reset();

                        this.IsEnabled = false;
                        break;
                    }
            }

        }
        
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no device is selected, and nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                // Speed is stored little-endian: 300 (0x012C) puts 0x2C in byte 3 and 0x01 in byte
                // 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.BreathSpeed >> 8);

                // Bytes 5 and 6 are not written, so they keep whatever the slot held before. Byte
                // 7 is the custom-RGB flag, and bytes 8 to 10 hold the color.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.IsCustomRGB;
                // Each BreathColor read builds its own brush from the stored values, so the three
                // reads agree unless the color changes between them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.B;

                // writeAddr moves only after the slot is filled, wrapping from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}

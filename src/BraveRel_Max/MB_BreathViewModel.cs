/*
 * Edits the breathing-light settings held in NavigationViewModel.Instance.mix_buttom.breath and
 * queues them to the connected device. The properties read and write those fields directly, so no
 * local copy exists, and a change made through them increments newTaskID. OPEN starts the base
 * page thread once with PageThreadInit(30), sets mre, sets MB_Mode to 0x03 and increments
 * newTaskID. CLOSE resets mre and disables the page. PageThread_Proc packs the speed, the custom
 * flag and the colour into one slot of the send ring.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class MB_BreathViewModel : Helpers.ViewModelBase
    {
        //Singleton
        private static MB_BreathViewModel _Instance = null;
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_BreathViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// The setter casts to UInt16, so values outside 0–65535 wrap; for example, 70000 stores
        /// 4464. Writing the same value does not increment newTaskID.
        /// </summary>
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mix_buttom.breath.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.breath.speed1 = (UInt16)value;
                    this.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Each read builds a new brush from the stored bytes, with full opacity from
        /// Color.FromRgb.
        /// </summary>
        public SolidColorBrush BreathColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mix_buttom.breath.r,
                    NavigationViewModel.Instance.mix_buttom.breath.g,
                    NavigationViewModel.Instance.mix_buttom.breath.b));
            }
            set
            {
                // Writes are ignored while the page is disabled, so colour changes made before
                // OPEN or after CLOSE are not stored.
                if (this.IsEnabled != true) { return; }
                if ((NavigationViewModel.Instance.mix_buttom.breath.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mix_buttom.breath.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mix_buttom.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mix_buttom.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mix_buttom.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mix_buttom.breath.b = value.Color.B;
                    this.newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one increments newTaskID even when the value is
        /// unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mix_buttom.breath.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mix_buttom.breath.isCustomRGB = value;
                this.newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            MB_BreathPageCmd cmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_BreathPageCmd.OPEN:
                    {
                        if (this.tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // Increments newTaskID on every open, even when no setting has changed.
                        NavigationViewModel.Instance.MB_Mode = 0x03;
                        this.newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_BreathPageCmd.CLOSE:
                    {
                        // Reverses OPEN's mre.Set and IsEnabled.
                        mre.Reset();
                        this.IsEnabled = false;
                    }
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written when no device slot is selected (conn_index is -1).
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 holds 3, the same value OPEN writes to MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                // The speed goes out little-endian: 300 (0x012C) gives byte 3 = 0x2C and byte 4 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.BreathSpeed >> 8);
                // Bytes 5 and 6 are not written here; byte 7 carries the custom flag and bytes
                // 8–10 carry the colour's R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.BreathColor.Color.B;
                // Advancing writeAddr modulo 512 moves to the next slot, wrapping from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

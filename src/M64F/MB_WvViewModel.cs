/*
 * Exposes one mixButtom mode's speed, RGB colour and custom-colour flag to the view without
 * keeping copies: every property reads and writes the mixButtom.wv fields on the shared
 * NavigationViewModel. Setters that change a value increment newTaskID. OPEN makes WV the current
 * MB_Mode and sets mre. PageThread_Proc then packs the current values into the next row of the
 * selected connection's send buffer. CLOSE resets mre and clears IsEnabled.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
namespace RenraDex.Keyboard.M64F
{
    public class MB_WvViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily created on the first Instance read; assigning null through the setter makes the
        /// next read build a fresh one.
        /// </summary>
        private static RenraDex.Keyboard.M64F.MB_WvViewModel instance = null;
        public static RenraDex.Keyboard.M64F.MB_WvViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RenraDex.Keyboard.M64F.MB_WvViewModel();
                }
                return RenraDex.Keyboard.M64F.MB_WvViewModel.instance;
            }
            set
            {
                RenraDex.Keyboard.M64F.MB_WvViewModel.instance = value;
            }
        }
        /// <summary>
        /// The ushort cast wraps out-of-range input (65536 stores 0, -1 stores 65535); newTaskID
        /// moves only when the value differs.
        /// </summary>
        public int WvSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wv.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wv.speed1 = (ushort)value;
                    this.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Each get builds a new brush from wv.r/g/b, so the returned brush is a snapshot. The
        /// setter copies only R, G and B, so alpha is dropped, and it ignores any change while
        /// IsEnabled is false, as after CLOSE.
        /// </summary>
        public SolidColorBrush WvColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.wv.r, NavigationViewModel.Instance.mixButtom.wv.g, NavigationViewModel.Instance.mixButtom.wv.b));
            }
            set
            {
                if (this.IsEnabled && (NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B;
                    this.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Unlike WvSpeed and WvColor, this setter bumps newTaskID even when the value is
        /// unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value;
                this.newTaskID++;
            }
        }
        /// <summary>
        /// Sends a fixed command name through PageCmd when the view loads; PageCmd_Execute parses
        /// it as an MB_WvPageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // A parameter that is not a string, or that names no MB_WvPageCmd member (matched
            // case-insensitively), throws; parsed values without a case do nothing.
            MB_WvPageCmd mB_WvPageCmd = (MB_WvPageCmd)System.Enum.Parse(typeof(MB_WvPageCmd), (string)parameter, true);
            switch (mB_WvPageCmd)
            {
            case MB_WvPageCmd.OPEN:
                // Once tPage is set, PageThreadInit is skipped, so reopening only repeats
                // mre.Set().
                if (this.tPage == null)
                {
                    this.PageThreadInit(30);
                }
                this.mre.Set();
                // After switching the shared MB_Mode to WV, OPEN bumps newTaskID as a setting
                // change would.
                NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WV;
                this.newTaskID++;
                this.IsEnabled = true;
                break;
            case MB_WvPageCmd.CLOSE:
                this.mre.Reset();
                this.IsEnabled = false;
                break;
            }
        }
        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills row writeAddr of sendBuf: bytes 0-2 get fixed values, 4-5 the speed, 8 the
                // flag and 9-11 the colour; bytes 3, 6 and 7 keep whatever the row last held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 16;
                // The speed goes low byte first: WvSpeed 300 (0x012C) gives byte 4 = 0x2C (44) and
                // byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.WvSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.WvSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.WvColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.WvColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.WvColor.Color.B;
                // The index advances only after the row is complete and wraps at 512, so sendBuf
                // is reused as a 512-row ring: 511 becomes 512, then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

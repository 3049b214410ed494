/*
 * Holds the blink effect's speed, colour and custom-RGB flag in
 * NavigationViewModel.Instance.mixCircle.blink, with the properties reading and writing straight
 * through to that shared state. Changing a value increments newTaskID. Opening the page starts the
 * page thread on first use, sets mre, makes BLINK the current MC_Mode and enables the page;
 * closing resets mre and disables it. While a device is connected, PageThread_Proc writes a packet
 * with mode, speed, flag and colour into that device's ring of 512 send slots.
 */
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    public class MC_BlinkViewModel : Helpers.ViewModelBase
    {
        #region PUBLIC_FIELDS
        /// <summary>
        /// Null until the first read of Instance, or until Instance is assigned null.
        /// </summary>
        private static MC_BlinkViewModel _Instance = null;
        /// <summary>
        /// Lazily creates the single shared view model; the setter can swap in another object.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_BlinkViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        //自定义配置
        public int BlinkSpeed
        {
            // Widened from the stored ushort, so the value is always between 0 and 65535.
            get => NavigationViewModel.Instance.mixCircle.blink.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    // The cast stores only the low 16 bits, so 65537 becomes 1.
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (ushort)value;
                    // Incremented only on a real change, not when the same speed is set again.
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BlinkColor
        {
            // Every read builds a new brush with alpha 255 from the stored channels, so reference
            // equality between two reads never holds.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b));
            set
            {
                // Alpha is neither compared nor stored. A brush with new channels is stored and
                // counted once, and a null brush throws on value.Color.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.blink.isCustomRGB;
            set
            {
                // This writes and increments newTaskID even when the flag is unchanged.
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            // The numeric text of OPEN is turned back into the enum by Enum.Parse in
            // PageCmd_Execute.
            this.PageCmd.Execute("" + (int)MC_BlinkPageCmd.OPEN);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string. Enum.Parse ignores case, throws on an unknown name,
            // and lets an undefined number through to match no case.
            switch ((MC_BlinkPageCmd)System.Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true))
            {
                case MC_BlinkPageCmd.OPEN:
                    //此PAGE与整个应用程序生命周期相同
                    if (this.tPage == null)
                    {
                        // Only the first OPEN creates the thread, because tPage is then no longer
                        // null.
                        this.PageThreadInit(30);
                    }
                    // Set on each OPEN and reset on CLOSE.
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.BLINK;
                    // Selecting the mode increments newTaskID even when the settings are
                    // unchanged.
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    //此PAGE被关闭不编制OFF
                    mre.Reset();
                    // CLOSE leaves MC_Mode and the stored blink settings untouched and queues
                    // nothing.
                    this.IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Writes into row writeAddr of the [slot, byte] array; bytes 2, 6 and 7 are
                // skipped and keep their earlier contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.BLINK;
                // Low byte, then high byte: 513 (0x0201) gives 0x01 in byte 4 and 0x02 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // R, G and B each come from a fresh brush built from the stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
                // After 512 slots the index wraps: 511 goes to 512, and the modulo turns that into
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

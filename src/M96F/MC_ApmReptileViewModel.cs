/*
 * Exposes the reptile effect's speed, colour and custom-RGB flag as bindable properties that read
 * and write straight through to NavigationViewModel.Instance.mixCircle.apm_reptile, so the
 * settings live there and not in this class. Setters that change a value increment newTaskID. OPEN
 * creates the page thread once, sets mre, selects APM_REPTILE as MC_Mode and enables the page,
 * while CLOSE only resets mre and disables it. When a device is connected, PageThread_Proc packs
 * mode, speed, flag and colour into the current slot of that device's 512-slot send buffer and
 * moves the write index on.
 */
using System.Windows.Media;

namespace RenraDex.Keyboard.M96F
{
    public class MC_ApmReptileViewModel : Helpers.ViewModelBase
    {
        #region PUBLIC_FIELDS

        /// <summary>
        /// Backing field for the shared instance; it stays null until Instance is first read, or
        /// after Instance is set to null.
        /// </summary>
        private static MC_ApmReptileViewModel _Instance = null;
        /// <summary>
        /// The first read creates the object and later reads return that same object, until the
        /// setter replaces it or clears it.
        /// </summary>
        public static MC_ApmReptileViewModel Instance { get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmReptileViewModel();
                }
                return _Instance;
            } 
            set => _Instance = value;
        }
        //自定义配置
        public int ApmReptileSpeed
        {
            // The stored field is a ushort, so this getter returns a value from 0 to 65535.
            get => NavigationViewModel.Instance.mixCircle.apm_reptile.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 70000 is stored as 4464 and -1 is
                    // stored as 65535.
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    // newTaskID moves only when the stored speed really changes, so binding the
                    // same value again leaves it alone.
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush ApmReptileColor
        {
            // Every read builds a new brush from the stored r, g and b, and Color.FromRgb fixes
            // alpha at 255.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            set
            {
                // Only the three colour channels are compared and stored, so a brush that differs
                // only in alpha changes nothing; a null brush throws when its Color is read.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R
                    || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G
                    || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB;
            set
            {
                // Unlike the speed and colour setters, this one writes and increments newTaskID
                // even when the value is the same.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends OPEN as its number in text, which Enum.Parse in PageCmd_Execute turns back
            // into the enum member, so loading takes the same path as an explicit OPEN.
            this.PageCmd.Execute("" + (int)MC_ApmReptilePageCmd.OPEN);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string, or the cast throws. Enum.Parse ignores case and
            // throws on a name it cannot match, and a numeric string for an undefined value
            // matches neither case and does nothing.
            switch ((MC_ApmReptilePageCmd)System.Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true))
            {
                case MC_ApmReptilePageCmd.OPEN:
                    //此PAGE与整个应用程序生命周期相同
                    if (this.tPage == null)
                    {
                        // Because of the null check, the thread is created only on the first OPEN
                        // and later opens reuse it.
                        this.PageThreadInit(30);
                    }
                    // mre is set on every OPEN and reset on CLOSE, so the two commands toggle it.
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.APM_REPTILE;
                    // Switching MC_Mode also increments newTaskID, even when none of the stored
                    // settings changed.
                    newTaskID++;
                    
                    this.IsEnabled = true;
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    //此PAGE被关闭不编制OFF
                    mre.Reset();
                    // CLOSE queues no packet and leaves MC_Mode as it is; the settings remain in
                    // mixCircle.
                    this.IsEnabled = false;
                    break;
            }

        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no device is selected, and then nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // sendBuf.data is indexed as [slot, byte] and this fills slot writeAddr. Bytes 2,
                // 6 and 7 are not written and keep whatever that slot already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.APM_REPTILE;
                // The speed goes out low byte first: 300 (0x012C) puts 0x2C in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel read builds a fresh brush from the stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                // The index wraps after 512 slots: 511 plus one gives 512, which the modulo turns
                // into 0, so writing goes on from slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}


/*
 * Binds the stream effect's speed to NavigationViewModel.Instance.mixCircle.apmStream.speed1.
 * While a device is connected, it queues a short mode-and-speed packet in that device's send
 * buffer. OPEN creates the page thread once, sets mre, selects APM_STREAM as MC_Mode, increments
 * newTaskID and enables the page, and CLOSE resets mre and disables it. This effect carries no
 * colour, so bytes 8 to 11 of the slot are not filled.
 */
namespace RenraDex.Keyboard.M96F
{
    public class MC_ApmStreamViewModel : Helpers.ViewModelBase
    {
        #region PUBLIC_FIELDS
        private static MC_ApmStreamViewModel _Instance = null;
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // Created on the first read; assigning Instance replaces or clears the shared
                    // object.
                    _Instance = new MC_ApmStreamViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        //自定义配置
        public int StreamSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            set
            {
                // The stored ushort is widened to int for this comparison. The cast on store keeps
                // the low 16 bits, so 65536 is saved as 0.
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes OPEN as its number in text, and PageCmd_Execute parses it back with
            // Enum.Parse.
            this.PageCmd.Execute("" + (int)MC_ApmStreamPageCmd.OPEN);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A parameter that is not a string throws on the cast, and a name Enum.Parse cannot
            // match throws as well.
            switch ((MC_ApmStreamPageCmd)System.Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true))
            {
                case MC_ApmStreamPageCmd.OPEN:
                    //此PAGE与整个应用程序生命周期相同
                    if (this.tPage == null)
                    {
                        // This runs only while tPage is null, so repeated opens keep a single page
                        // thread.
                        this.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (byte)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    //此PAGE被关闭不编制OFF
                    mre.Reset();
                    // Closing sends nothing and leaves MC_Mode and the stored speed as they are.
                    this.IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills slot writeAddr with fixed bytes 0 and 1, the mode in byte 3 and the speed
                // in bytes 4 and 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.APM_STREAM;
                // Low byte first: a speed of 1000 (0x03E8) puts 0xE8 in byte 4 and 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // Advances and wraps the 512-slot index, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Backs the stream lighting page: StreamSpeed lives in
 * NavigationViewModel.Instance.mixCircle.stream, and changing it increments newTaskID. OPEN calls
 * PageThreadInit once, sets mre, sets MC_Mode to STREAM and enables the page, and CLOSE resets mre
 * and disables it. PageThread_Proc writes 5 in byte 3 plus the speed into the next row of the
 * active connection's send buffer.
 */
namespace RenraDex.Keyboard.SK98
{
    using System;
    using System.Windows;
    using Helpers;
    public class MC_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// The instance is created lazily on the first Instance get.
        /// </summary>
        static MC_StreamViewModel instance;
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_StreamViewModel();
                }
                return instance;
            }
            set => instance = value;
        }

        public int StreamSpeed
        {
            set
            {
                // The comparison happens before the UInt16 cast, which keeps only the low 16 bits,
                // so 65537 is stored as 1.
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (System.UInt16)value;
                    newTaskID++;
                }
            }
            get => NavigationViewModel.Instance.mixCircle.stream.speed1;
        }


        public override void LoadedCmd_Execute(
            object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(
            object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(
            object parameter)
        {
            // Enum.Parse ignores case here, which is how the "Close" from MixCircleViewModel
            // reaches CLOSE. An unknown name throws ArgumentException.
            MC_StreamPageCmd tParameter = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);
            switch (tParameter)
            {
            case MC_StreamPageCmd.OPEN:
                // PageThreadInit runs on the first OPEN only, while tPage is still null.
                if (tPage == null)
                {
                    PageThreadInit(30);
                }
                mre.Set();
                NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                newTaskID++;
                IsEnabled = true;
                break;

            // tPage is kept, so the next OPEN only sets mre again.
            case MC_StreamPageCmd.CLOSE:
                mre.Reset();
                IsEnabled = false;
                break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // report_id
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B; // 命令代码
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)5;
                // The speed is written little-endian. For example, 258 (0x0102) gives 0x02 in byte
                // 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((
                        StreamSpeed
                    ));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((
                        StreamSpeed >> 8
                    ));
                // writeAddr counts rows and wraps at 512, so row 0 follows row 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Backs the star lighting page, keeping its speed in NavigationViewModel.Instance.mixCircle.star
 * and incrementing newTaskID when it changes. OPEN calls PageThreadInit once, sets mre, selects
 * MC_Mode STAR and enables the page; CLOSE resets mre and disables it. PageThread_Proc queues a
 * record with 6 in byte 3 and the speed in bytes 4 and 5.
 */
namespace RenraDex.Keyboard.SK98
{
    using System;
    using System.Windows;
    using Helpers;
    public class MC_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// The instance is created lazily on the first Instance read, and the setter may replace
        /// it.
        /// </summary>
        static MC_StarViewModel instance;
        public static MC_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_StarViewModel();
                }
                return instance;
            }
            set => instance = value;
        }

        public int StarSpeed
        {
            set
            {
                // Only a differing value is written. The UInt16 cast wraps values outside 0 to
                // 65535, so -1 becomes 65535.
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (System.UInt16)value;
                    newTaskID++;
                }
            }
            get => NavigationViewModel.Instance.mixCircle.star.speed1;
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
            // Parsing is case-insensitive, so the "Close" from MixCircleViewModel matches CLOSE.
            MC_StarPageCmd tParameter = (MC_StarPageCmd)Enum.Parse(typeof(MC_StarPageCmd), (string)parameter, true);
            switch (tParameter)
            {
            case MC_StarPageCmd.OPEN:
                // PageThreadInit is skipped once tPage exists, but OPEN still sets mre each time.
                if (tPage == null)
                {
                    PageThreadInit(30);
                }
                mre.Set();
                NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR;
                newTaskID++;
                IsEnabled = true;
                break;

            case MC_StarPageCmd.CLOSE:
                // tPage is left set, so a later OPEN reuses it instead of calling PageThreadInit
                // again.
                mre.Reset();
                IsEnabled = false;
                break;
            }
        }
        public override void PageThread_Proc()
        {
            // No record is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // report_id
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B; // 命令代码
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)6;
                // The speed's low byte goes to byte 4 and its high byte to byte 5. For example,
                // 513 (0x0201) writes 0x01 and then 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((
                        StarSpeed
                    ));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((
                        StarSpeed >> 8
                    ));
                // Wraps the write row at 512 so the send buffer is reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

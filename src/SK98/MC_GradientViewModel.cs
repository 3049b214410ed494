/*
 * Backs the gradient lighting page, storing its speed in
 * NavigationViewModel.Instance.mixCircle.gradient and incrementing newTaskID when it changes. OPEN
 * calls PageThreadInit once, sets mre, switches MC_Mode to GRADIENT and enables the page; CLOSE
 * resets mre and disables it. PageThread_Proc writes a speed record into the next row of the
 * active connection's 512-row send buffer.
 */
namespace RenraDex.Keyboard.SK98
{
    using System;
    using System.Windows;
    using Helpers;
    public class MC_GradientViewModel : ViewModelBase
    {
        /// <summary>
        /// The shared instance is created on the first Instance read, and the Instance setter can
        /// replace it.
        /// </summary>
        static MC_GradientViewModel instance;
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_GradientViewModel();
                }
                return instance;
            }
            set => instance = value;
        }

        public int GradientSpeed
        {
            set
            {
                // Only a differing value is stored. The UInt16 cast keeps the low 16 bits, so
                // 65536 is stored as 0.
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (System.UInt16)value;
                    newTaskID++;
                }
            }
            get => NavigationViewModel.Instance.mixCircle.gradient.speed1;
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
            // Case-insensitive parsing lets the "Close" sent by MixCircleViewModel match CLOSE.
            MC_GradientPageCmd tParameter = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (tParameter)
            {
            case MC_GradientPageCmd.OPEN:
                // PageThreadInit runs only while tPage is null, so repeated OPENs just set mre
                // again.
                if (tPage == null)
                {
                    PageThreadInit(30);
                }
                mre.Set();
                NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                newTaskID++;
                IsEnabled = true;
                break;

            case MC_GradientPageCmd.CLOSE:
                mre.Reset();
                IsEnabled = false;
                break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // report_id
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B; // 命令代码
                // Unlike the other pages, byte 3 copies MC_Mode at the moment of writing rather
                // than a constant. It therefore reflects whichever page's OPEN set MC_Mode last.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // The speed is written low byte first. For example, 1000 (0x03E8) puts 0xE8 in
                // byte 4 and 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((
                        GradientSpeed
                    ));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((
                        GradientSpeed >> 8
                    ));
                // Moves to the next row, wrapping from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

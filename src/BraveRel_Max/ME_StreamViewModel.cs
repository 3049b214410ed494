/*
 * Follows the breath page's pattern, but for the single speed value in
 * NavigationViewModel.Instance.mix_enter.stream. StreamSpeed reads and writes that shared struct
 * directly and bumps newTaskID only when the value changes. OPEN creates the page thread once,
 * signals mre, sets ME_Mode to 2 and enables the page. CLOSE resets mre and disables the page.
 * PageThread_Proc writes a short record with mode byte 2 and the speed into the active
 * connection's send ring.
 */
using System;
using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.BraveRel_Max
{
    public class ME_StreamViewModel : ViewModelBase
    {
        #region "单例模式"
        private static ME_StreamViewModel instance = null;
        public static ME_StreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_StreamViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        #endregion
        #region "接口"
        /// <summary>
        /// The check compares the int before the cast, so only the low 16 bits are stored. Writing
        /// the current value again changes nothing and leaves newTaskID alone.
        /// </summary>
        public int StreamSpeed { 
            get => NavigationViewModel.Instance.mix_enter.stream.speed1;
            set
            {
                if (NavigationViewModel.Instance.mix_enter.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_enter.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            } 
        }
        #endregion

        #region "全局"
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        #endregion

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored. A string matching no member makes Enum.Parse throw, and a
            // non-string parameter fails the cast.
            ME_StreamPageCmd curCmd = (ME_StreamPageCmd)Enum.Parse(typeof(ME_StreamPageCmd), (string)parameter, true);
            switch (curCmd)
            {
                case ME_StreamPageCmd.OPEN:
                    // The thread is created only on the first OPEN. Later OPENs reuse it and only
                    // signal mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Breath and stream both write this same field, so opening this page replaces
                    // the 1 set by the breath page with 2.
                    NavigationViewModel.Instance.ME_Mode = 2;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case ME_StreamPageCmd.CLOSE:
                    //最后关掉线程。防止关闭页面后修改参数，导致写缓冲变动
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Only columns 0 to 4 of the row are written. Column 2 carries 2 where the breath record
        /// carries 1. Speed goes low byte first, so 1000 (0x03E8) gives 0xE8 in column 3 and 0x03
        /// in column 4.
        /// </summary>
        public override void PageThread_Proc()
        {
            //多页面时，断开连接也会触发线程，不判断Conn_index会溢出
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                // Both pages advance the same sendBuf.writeAddr of the connection at conn_index,
                // wrapping at 512, so their records share one ring and one write position.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

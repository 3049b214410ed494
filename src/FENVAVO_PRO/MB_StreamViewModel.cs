/*
 * Edits the stream effect's single 16-bit speed, kept in
 * NavigationViewModel.Instance.mix_buttom.stream. While the page is open, its page thread appends
 * one record per call to the connected device's send buffer. OPEN starts the thread once, sets it
 * running and writes MB_Mode; CLOSE resets mre and disables the page.
 */
using System;
using Helpers;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class MB_StreamViewModel : ViewModelBase
    {
        private static MB_StreamViewModel _instance;

        #region 单例模式

        public static MB_StreamViewModel Instance
        {
            get { return _instance ?? (_instance = new MB_StreamViewModel()); }
            set { _instance = value; }
        }

        #endregion

        /// <summary>
        /// Backed by stream.speed1. The int is cast to ushort, so 65536 is stored as 0, and only a
        /// value that differs bumps newTaskID.
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mix_buttom.stream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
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
            // Ignores case; an unknown name throws ArgumentException.
            MB_StreamPageCmd cmd = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_StreamPageCmd.OPEN:
                    // Created once and reused on later OPENs, since CLOSE leaves tPage set.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x05;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Skips the call while conn_index is -1. The record holds fixed bytes 0 and 1, the mode in
        /// byte 2, and StreamSpeed low then high byte in bytes 3 and 4; for example, 500 (0x01F4)
        /// gives 0xF4 and then 0x01.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);
                // Advances the record index, which wraps at 512, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

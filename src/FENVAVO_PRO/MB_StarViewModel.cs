/*
 * Edits the two 16-bit settings of the star effect, kept in
 * NavigationViewModel.Instance.mix_buttom.star. While the page is open, its page thread appends
 * one record per call to the connected device's send buffer. OPEN starts or resumes that thread
 * and sets MB_Mode; CLOSE resets mre and disables the page. The properties read and write the
 * shared settings directly, so the next record carries any change.
 */
using System;
using Helpers;

namespace RenraDex.Keyboard.FENVAVO_PRO
{
    public class MB_StarViewModel : ViewModelBase
    {
        private static MB_StarViewModel _instance;

        #region 单例模式

        public static MB_StarViewModel Instance
        {
            get { return _instance ?? (_instance = new MB_StarViewModel()); }
            set { _instance = value; }
        }

        #endregion

        /// <summary>
        /// Backed by star.speed1. The setter casts to ushort, so 70000 is stored as 4464, and only
        /// a value that differs bumps newTaskID. The comparison happens before the cast, so setting
        /// 70000 against a stored 4464 writes and bumps again.
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mix_buttom.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Same pattern as StarSpeed, over star.speed2.
        /// </summary>
        public int StarCnt
        {
            get { return NavigationViewModel.Instance.mix_buttom.star.speed2; }
            set
            {
                if (NavigationViewModel.Instance.mix_buttom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mix_buttom.star.speed2 = (ushort)value;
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
            MB_StarPageCmd cmd = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_StarPageCmd.OPEN:
                    // Created once and reused on later OPENs, since CLOSE leaves tPage set.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = 0x06;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Skips the call while conn_index is -1. The record holds fixed bytes 0 and 1, the mode in
        /// byte 2, StarSpeed low then high byte in bytes 3 and 4, and StarCnt likewise in bytes 5
        /// and 6. For example, StarSpeed 300 (0x012C) gives 0x2C and then 0x01.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_buttom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(StarCnt >> 8);
                // Advances the record index, which wraps at 512, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

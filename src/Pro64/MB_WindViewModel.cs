/*
 * Backs the mixed-mode wind-blowing page, exposing one speed value stored in
 * NavigationViewModel.Instance.mixButtom.wind.speed1. A speed change bumps newTaskID. OPEN creates
 * the page thread if needed, sets mre, marks MB_Mode as WIND and bumps the same counter, while
 * CLOSE resets mre and disables the page. Each PageThread_Proc call writes the mode and the two
 * speed bytes into the next row of the connected device's 512-row send buffer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// 混合模式-风吹效果
    /// </summary>
    public class MB_WindViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the Instance setter can swap it out.
        /// </summary>
        private static MB_WindViewModel _instance;
        public static MB_WindViewModel Instance
        {
            get { if (null == _instance) { _instance = new MB_WindViewModel(); } return MB_WindViewModel._instance; }
            set { MB_WindViewModel._instance = value; }
        }
        /// <summary>
        /// The setter casts to ushort, so 65537 stores 1. An equal value leaves newTaskID
        /// unchanged.
        /// </summary>
        public int WindSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wind.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.wind.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.wind.speed1 = (ushort)value;
                    this.newTaskID++;
                }
            }
        }
        /// <summary>
        ///  <see cref="Helpers.ViewModelBase.LoadedCmdProcess(object)"/>
        /// </summary>
        /// <param name="parameter"> see <see cref="Helpers.ViewModelBase.LoadedCmdProcess(object)"/></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the OPEN branch below.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command must be a string naming an MB_WindPageCmd member, matched ignoring case.
            // Anything else throws.
            MB_WindPageCmd se = (MB_WindPageCmd)Enum.Parse(typeof(MB_WindPageCmd), (string)parameter, true);
            switch (se)
            {
                case MB_WindPageCmd.OPEN:
                    // The page thread is created only on the first OPEN.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // MB_Mode marks the active page; byte 2 of the record takes mixButtom.mode
                    // instead.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WIND;
                    // 重新发送事件
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_WindPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // No row is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed goes out low byte then high byte: 258 (0x0102) gives 0x02 in byte 3
                // and 0x01 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)this.WindSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(this.WindSpeed >> 8);
                // writeAddr moves on only after the row is filled, and wraps at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

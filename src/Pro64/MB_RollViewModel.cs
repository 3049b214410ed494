/*
 * Backs the mixed-mode rolling-effect page, exposing one speed value that is stored in
 * NavigationViewModel.Instance.mixButtom.roll.speed1. A speed change bumps newTaskID. OPEN creates
 * the page thread if needed, sets mre, marks MB_Mode as ROLL and bumps the same counter, while
 * CLOSE resets mre and disables the page. Each PageThread_Proc call writes the mode and the two
 * speed bytes into the next row of the connected device's 512-row send buffer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// 混合模式-滚动效果
    /// </summary>
    public class MB_RollViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the Instance setter can replace it.
        /// </summary>
        private static MB_RollViewModel _instance;
        public static MB_RollViewModel Instance
        {
            get { if (null == _instance) { _instance = new MB_RollViewModel(); } return MB_RollViewModel._instance; }
            set { MB_RollViewModel._instance = value; }
        }
        /// <summary>
        /// The setter casts to ushort, so values outside 0 to 65535 wrap, for example 65536 stores
        /// 0. An unchanged value leaves newTaskID alone.
        /// </summary>
        public int RollSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.roll.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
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
            // Loading the page runs the OPEN branch of PageCmd_Execute.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command must be a string naming an MB_RollPageCmd member, matched ignoring case.
            // Anything else throws, either at the cast or inside Enum.Parse.
            MB_RollPageCmd se = (MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true);
            switch (se)
            {
                case MB_RollPageCmd.OPEN:
                    // Only the first OPEN creates the page thread; later ones find tPage set and
                    // skip this.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    // mre stays set while the page is open and is reset by CLOSE.
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                    // 重新发送事件
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RollPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With no selected connection (conn_index -1), the call writes nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 comes from mixButtom.mode, not from MB_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The 16-bit speed is split low byte then high byte: 1000 (0x03E8) gives 0xE8 in
                // byte 3 and 0x03 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)this.RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(this.RollSpeed >> 8);
                // After the row is complete, writeAddr advances and wraps at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Backs the mixed-mode streaming page (keys lighting in a vertical or horizontal flow), exposing
 * one speed value stored in NavigationViewModel.Instance.mixButtom.stream.speed1. A speed change
 * bumps newTaskID. OPEN creates the page thread if needed, sets mre, marks MB_Mode as STREAM and
 * bumps the same counter, while CLOSE resets mre and disables the page. Each PageThread_Proc call
 * writes the mode and the speed into the next row of the connected device's 512-row send buffer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// 混合模式-流式（上下飞行或是左右飞行）
    /// </summary>
    public class MB_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; assigning null through the Instance setter makes
        /// the next read build a fresh one.
        /// </summary>
        private static MB_StreamViewModel _instance;
        public static MB_StreamViewModel Instance
        {
            get { if (null == _instance) { _instance = new MB_StreamViewModel(); } return MB_StreamViewModel._instance; }
            set { MB_StreamViewModel._instance = value; }
        }
        /// <summary>
        /// Stored as a ushort, so -1 becomes 65535 and 70000 becomes 4464. newTaskID is bumped only
        /// when the new value differs from the stored one.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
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
            // Loading the page is handled as an OPEN command, so the page thread starts when the
            // view is shown.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command string is matched to MB_StreamPageCmd ignoring case. A non-string throws
            // at the cast, and an unknown name makes Enum.Parse throw.
            MB_StreamPageCmd se = (MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true);
            switch (se)
            {
                case MB_StreamPageCmd.OPEN:
                    // Later OPENs find tPage already set and reuse the existing thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    // mre is set on OPEN and reset on CLOSE, so its state follows whether the page
                    // is open.
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    // 重新发送事件
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // While conn_index is -1, the buffer and writeAddr are left as they are.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is written little-endian: 512 (0x0200) gives 0x00 in byte 3 and 0x02
                // in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(this.StreamSpeed >> 8);
                // Advances to the next of 512 rows once this row is complete, wrapping 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

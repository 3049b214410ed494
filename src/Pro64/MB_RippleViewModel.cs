/*
 * Backs the mixed-mode ripple page, exposing one speed value that is stored in
 * NavigationViewModel.Instance.mixButtom.ripple.speed1. Changing the speed bumps newTaskID, and so
 * does OPEN, which also creates the page thread if needed, sets mre and marks MB_Mode as RIPPLE.
 * CLOSE resets mre and disables the page. Each PageThread_Proc call writes the mode and the 16-bit
 * speed into the next row of the connected device's 512-row send buffer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// 混合模式-水波纹
    /// </summary>
    public class MB_RippleViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the speed it exposes lives in the shared
        /// navigation model, not here.
        /// </summary>
        private static MB_RippleViewModel _instance;
        public static MB_RippleViewModel Instance
        {
            get { if (null == _instance) { _instance = new MB_RippleViewModel(); } return MB_RippleViewModel._instance; }
            set { MB_RippleViewModel._instance = value; }
        }
        /// <summary>
        /// The speed is stored as a ushort, so the cast in the setter truncates: 70000 stores 4464
        /// and -1 stores 65535. newTaskID is bumped only when the new value differs from the stored
        /// one.
        /// </summary>
        public int RippleSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ripple.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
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
            // Loading the page is handled as an OPEN command.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command string is matched to MB_RipplePageCmd ignoring case. A non-string throws
            // at the cast, and an unknown name makes Enum.Parse throw.
            MB_RipplePageCmd se = (MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true);
            switch (se)
            {
                case MB_RipplePageCmd.OPEN:
                    // The page thread is created only while tPage is null, so repeated OPENs reuse
                    // it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // MB_Mode records which page is active; the record written below takes byte 2
                    // from mixButtom.mode instead.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    // 重新发送事件
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is written low byte first: 300 (0x012C) gives byte 3 = 0x2C and byte 4
                // = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)this.RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(this.RippleSpeed >> 8);
                // Moves to the next of 512 rows after the row is filled, wrapping 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Backs the mixed-mode meteor-shower page, exposing two 16-bit values stored in
 * NavigationViewModel.Instance.mixButtom.star: StarSpeed in speed1 and StarCnt in speed2. Changing
 * either value bumps newTaskID. OPEN creates the page thread if needed, sets mre, marks MB_Mode as
 * STAR and bumps the same counter, while CLOSE resets mre and disables the page. Each
 * PageThread_Proc call writes the mode and both values, low byte first, into the next row of the
 * connected device's 512-row send buffer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// 混合模式-流星雨效果
    /// </summary>
    public class MB_StarViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; both settings live in the shared navigation model
        /// rather than in this object.
        /// </summary>
        private static MB_StarViewModel _instance;
        public static MB_StarViewModel Instance
        {
            get { if (null == _instance) { _instance = new MB_StarViewModel(); } return MB_StarViewModel._instance; }
            set { MB_StarViewModel._instance = value; }
        }
        /// <summary>
        /// Stored as a ushort in speed1, so the cast truncates out-of-range input, for example
        /// 70000 stores 4464. newTaskID is bumped only on a real change.
        /// </summary>
        public int StarSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed1 = (ushort)value;
                    this.newTaskID++;
                }
            }
        }
        /// <summary>
        /// Despite its name, this value is kept in speed2. It follows the same ushort truncation
        /// and change check as StarSpeed.
        /// </summary>
        public int StarCnt
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.star.speed2;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.star.speed2 != value)
                {
                    NavigationViewModel.Instance.mixButtom.star.speed2 = (ushort)value;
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
            // The command string is matched to MB_StarPageCmd ignoring case. A non-string or an
            // unknown name throws.
            MB_StarPageCmd se = (MB_StarPageCmd)Enum.Parse(typeof(MB_StarPageCmd), (string)parameter, true);
            switch (se)
            {
                case MB_StarPageCmd.OPEN:
                    // The page thread is created only once, while tPage is still null.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // MB_Mode marks the active page; the record below carries mixButtom.mode in
                    // byte 2.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STAR;
                    // 重新发送事件
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_StarPageCmd.CLOSE:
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
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // Bytes 3 and 4 carry the speed and bytes 5 and 6 the count, each low byte first:
                // a count of 258 (0x0102) gives 0x02 then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)this.StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(this.StarSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)this.StarCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (Byte)(this.StarCnt >> 8);
                // The row is finished before writeAddr advances, and the index wraps from 511 back
                // to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Reads and writes the stream effect's speed in NavigationViewModel.Instance.mixCircle.stream, so
 * this view model holds no state beyond the base class. PageThread_Proc queues one speed-only
 * packet per call into the active connection's send buffer. OPEN sets mre, selects STREAM as
 * MC_Mode and bumps newTaskID, calling PageThreadInit only while tPage is null. CLOSE only resets
 * mre and clears IsEnabled.
 */
namespace RenraDex.Keyboard.U98
{
    using RenraDex.Helpers;
    using System;

    /// <summary>
    ///流水效果
    /// </summary>
    public class MC_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// Made on the first read of Instance. The setter may overwrite it, and a null assignment
        /// causes a rebuild on the next read.
        /// </summary>
        private static MC_StreamViewModel _instance;
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_StreamViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// The cast to ushort truncates to 16 bits, so -2 is stored as 65534. Setting the same
        /// value does nothing.
        /// </summary>
        public Int32 StreamSpeed
        {
            get
            { return NavigationViewModel.Instance.mixCircle.stream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// PageCmd_Execute parses the text of StringTable entry 16800 as an MC_StreamPageCmd name,
        /// ignoring case. Text that is not a member name makes Enum.Parse throw.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(Object parameter)
        {
            MC_StreamPageCmd cmd = (MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true);//将string转换为枚举
            switch (cmd)
            {
                case MC_StreamPageCmd.OPEN:
                    // When tPage is already assigned, OPEN does not call PageThreadInit(30) again.
                    if(tPage == null)
                    {
                        PageThreadInit(30);
                    }    
                    mre.Set();
                    // Each OPEN sets MC_Mode and bumps newTaskID, even if STREAM is already
                    // selected.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;                   
                    break;
                case MC_StreamPageCmd.CLOSE:
                    // The stored speed and MC_Mode are kept on CLOSE.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the packet and leaves writeAddr unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//COMMAND
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;//数据长度
                // Byte 3 is 5 here. Bytes 2 and 6 to 11 are not touched, because this effect
                // carries only a speed.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                // Speed 1000 is sent as 232 in byte 4 and 3 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // Each packet takes the next slot, and the modulo sends slot 511's successor to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

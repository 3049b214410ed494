/*
 * Holds the stream lighting speed for the view, stored in
 * NavigationViewModel.Instance.mixButtom.stream.speed1. Changing it bumps newTaskID. OPEN makes
 * STREAM the shared mode and sets mre, and CLOSE resets mre. PageThread_Proc writes mixButtom.mode
 * and the speed into the next slot of the current connection's send buffer, then moves the write
 * index round the 512-slot ring.
 */
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class MB_StreamViewModel : Helpers.ViewModelBase
    {
        private static MB_StreamViewModel _Instance;
        /// <summary>
        /// Lazily created on first read, with no locking. The setter can swap the instance, or
        /// clear it so a new one is built on the next read.
        /// </summary>
        public static MB_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_StreamViewModel();
                }
                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }

        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.stream.speed1;
            }
            set
            {
                // Unchanged values are skipped, so newTaskID moves only on a real change. The
                // ushort cast keeps the low 16 bits, so 70000 becomes 4464. No change notice is
                // raised.
                if (NavigationViewModel.Instance.mixButtom.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        #region [INIT]
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through the same OPEN path as an explicit command.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command name is matched ignoring case. Names outside MB_StreamPageCmd throw from
            // Enum.Parse.
            switch ((MB_StreamPageCmd)Enum.Parse(typeof(MB_StreamPageCmd), (string)parameter, true))
            {
                case MB_StreamPageCmd.OPEN:
                    // Only the first OPEN, while tPage is null, calls PageThreadInit. Later ones
                    // just set mre and the mode again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_StreamPageCmd.CLOSE:
                    // CLOSE leaves the speed and MB_Mode as they are.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #endregion [INIT] END

        public override void PageThread_Proc()
        {
            // With conn_index at -1, no slot is written and writeAddr stays the same.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;    //操作类型


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;    //操作类型
                // Byte 2 comes from mixButtom.mode rather than the MB_Mode set on OPEN.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is written low byte first. For example, 512 (0x0200) gives byte 3 =
                // 0x00 and byte 4 = 0x02.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.StreamSpeed >> 8);
                // Moves to the next slot, and 511 wraps to 0 through the modulo.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}

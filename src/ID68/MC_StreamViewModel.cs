/*
 * Binds the stream effect's speed to NavigationViewModel.Instance.mixCircle.stream. It has no
 * colour settings. A changed speed or an OPEN increments newTaskID. OPEN creates the page thread
 * once, signals mre, and selects STREAM as the shared MC_Mode. CLOSE resets mre. Each
 * PageThread_Proc call writes one speed-only row into the connected device's send buffer and
 * advances the write index round a 512-row ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.ID68
{
    public class MC_StreamViewModel : ViewModelBase
    {
        /// <summary>
        /// 当前实例【通过静态实例方法构造单例对象公共访问】
        /// </summary>
        private static MC_StreamViewModel _Instance;
        /// <summary>
        /// The first access builds the instance lazily. The setter can replace it, and assigning
        /// null causes a rebuild on the next read.
        /// </summary>
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_StreamViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// The value is stored through a UInt16 cast, so out-of-range input wraps. For example,
        /// 65537 stores 1.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                // No write and no newTaskID increment happens when the speed is unchanged.
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page sends OPEN through PageCmd.
            PageCmd.Execute(MC_StreamPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Names are parsed without regard to case. A bad name, null or a non-string throws
            // here.
            switch ((MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true))
            {
                case MC_StreamPageCmd.OPEN:
                {
                    // The page thread is started only if tPage is still null, so reopening the
                    // page reuses it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    // Setting STREAM as the shared mode increments newTaskID, so the switch counts
                    // as a change.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;

                    IsEnabled = true;
                    break;
                }
                case MC_StreamPageCmd.CLOSE:
                {
                    // Resetting mre leaves the mode and speed as they were.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                }
                default:
                {
                    break;
                }
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written without a connection, which conn_index -1 signals. Byte 3 is 0x05
            // and bytes 4 and 5 carry the speed. For example, 258 is 0x0102, giving 0x02 then
            // 0x01. Colour bytes 8 to 11 are not touched.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                //0填8
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                //1填11
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                //3填5
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x05;
                //4填speed1_low
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                //5填speed1_hi
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // The index advances only after the row is complete.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The modulo keeps the index in 0 to 511, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

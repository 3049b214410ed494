/*
 * Holds the stream-mode speed for the mix-circle lighting and writes it into the device send
 * buffer. StreamSpeed lives in NavigationViewModel.Instance.mixCircle.stream, and only a real
 * change bumps newTaskID. OPEN creates the page thread on first use, sets mre and selects the
 * stream mode, while CLOSE resets mre. Each call to PageThread_Proc, while a connection is
 * selected, fills one row and advances the ring write position.
 */
namespace RenraDex.Keyboard.Pro64
{
    using RenraDex.Helpers;
    using System;

    public class MC_StreamViewModel : ViewModelBase
    {
        private static MC_StreamViewModel instance;

        /// <summary>
        /// The int is cast to ushort when stored, so 70000 becomes 4464. The comparison is done
        /// against the int before that cast.
        /// </summary>
        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort) value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Single shared instance, built lazily; assigning null makes the next get create another.
        /// </summary>
        public static MC_StreamViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_StreamViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a parameter that isn't a string, or a name outside
            // MC_StreamPageCmd, throws.
            switch (((MC_StreamPageCmd) Enum.Parse(typeof(MC_StreamPageCmd), (string) parameter, true)))
            {
                case MC_StreamPageCmd.OPEN:
                    if (base.tPage == null)
                    {
                        // PageThreadInit runs only while tPage is null, so repeated OPENs reuse
                        // the same thread.
                        this.PageThreadInit(30);
                    }
                    base.mre.Set();
                    // MC_Mode is shared with the other mix-circle pages; the last page opened
                    // decides its value.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;

                case MC_StreamPageCmd.CLOSE:
                    base.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written and writeAddr is unchanged while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 is the literal 5. Only bytes 0, 1 and 3–5 are set, so the other bytes of
                // a reused row stay as they were.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 5;
                // For example, speed 258 (0x0102) gives byte 4 = 2 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte) this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte) (this.StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Wrapping at 0x200 keeps writeAddr within the 512 rows: row 511 is followed by
                // row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 0x200;
            }
        }
    }
}

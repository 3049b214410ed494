/*
 * Binds the stream effect's speed to NavigationViewModel.Instance.mixCircle.stream and writes it
 * into the active device's send buffer. Setting the speed changes the shared record in place and
 * bumps newTaskID. OPEN sets up the page thread only once, sets mre, selects STREAM in MC_Mode and
 * enables the page, while CLOSE resets mre and disables it. PageThread_Proc writes one row per
 * call into a 512-row ring.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M75F
{
    public class MC_StreamViewModel : ViewModelBase
    {
        private static MC_StreamViewModel _instance = null;
        /// <summary>
        /// Lazily built on the first read. A null set leads to a new instance on the next read.
        /// </summary>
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

        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.stream.speed1;
            }
            set
            {
                // The check skips equal values, so newTaskID counts only real speed changes.
                if (NavigationViewModel.Instance.mixCircle.stream.speed1 != value)
                {
                    // The ushort cast truncates. For example, 70000 becomes 4464, while values
                    // from 0 to 65535 are kept as given.
                    NavigationViewModel.Instance.mixCircle.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // PageCmd receives a decoded resource string, which must parse as a MC_StreamPageCmd
            // member.
            PageCmd.Execute(StringResources.Decoder.GetString(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive. A non-string parameter throws InvalidCastException, and
            // a name outside the enum throws ArgumentException.
            switch ((MC_StreamPageCmd)Enum.Parse(typeof(MC_StreamPageCmd), (string)parameter, true))
            {
                case MC_StreamPageCmd.OPEN:
                    // tPage outlives CLOSE, so repeated OPENs do not call PageThreadInit again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_StreamPageCmd.CLOSE:
                    // MC_Mode is left as STREAM on CLOSE; only mre and IsEnabled change.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // No row is produced while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)11;
                // Offsets 0, 1 and 3 hold fixed bytes, with 5 at offset 3 for this mode. No colour
                // is sent.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)5;
                // The speed goes low byte first. For example, 1000 gives 232 at offset 4 and 3 at
                // offset 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // The increment and the modulo keep writeAddr within 0 to 511; 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

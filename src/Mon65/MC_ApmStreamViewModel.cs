/*
 * Keeps one speed value for a mix-circle effect in
 * NavigationViewModel.Instance.mixCircle.apmStream and writes it as a packet row into the
 * connected device's send buffer. OPEN creates the page thread once, sets MC_Mode to APM_STREAM,
 * bumps newTaskID and enables the page. CLOSE resets mre and disables the page. PageThread_Proc
 * reads StreamSpeed through its getter and writes at writeAddr, then advances that index.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mon65
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {

        /// <summary>
        /// Created on the first read of Instance. The setter can replace it, and null leads to a
        /// new instance on the next read.
        /// </summary>
        private static MC_ApmStreamViewModel _Instance;
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_ApmStreamViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Backed by apmStream.speed1 with no field of its own. The cast to UInt16 keeps only 16
        /// bits, so 70000 is stored as 4464. newTaskID is bumped only when the incoming value
        /// differs from the stored one.
        /// </summary>
        public int StreamSpeed
        {
            
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The Loaded command reuses OPEN, so displaying the page starts it.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive. A parameter that is not a string, or a name that is not
            // in MC_ApmStreamPageCmd, throws.
            MC_ApmStreamPageCmd cmd = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // The page thread is made only while tPage is null. Repeated OPENs only re-set
                    // mre, which CLOSE resets.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode =(int)MC_MODE_CMD.APM_STREAM;
                    // Bumped on OPEN even when the speed is unchanged, so switching to this mode
                    // counts as a change.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // conn_index of -1 means no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 and 1 are shared with the other mix-circle pages shown. Byte 2 is 3 here
                // and is the value that differs between them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                // Low byte first: a speed of 1000 (0x03E8) gives 232 in byte 3 and 3 in byte 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((StreamSpeed) >> 8);


                // Moves to the next row and wraps modulo 512, so after row 511 writing resumes at
                // row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Keeps the speed of one mix-circle effect in the shared NavigationViewModel.Instance.mixCircle
 * state and turns it into a packet row in the connected device's send buffer. Opening the page
 * starts the page thread once, sets MC_Mode to APM_GRADIENT, bumps newTaskID and enables the page.
 * Closing resets mre and disables the page. PageThread_Proc reads StreamSpeed back through its
 * getter and writes one row at the buffer's writeAddr, then advances that index.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Mon65
{
    public class MC_ApmGradientViewModel : ViewModelBase
    {

        /// <summary>
        /// Created on the first read of Instance. The setter can replace the instance; assigning
        /// null makes the next read build a fresh one.
        /// </summary>
        private static MC_ApmGradientViewModel _Instance;
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MC_ApmGradientViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Has no field of its own: it reads and writes apmGradient.speed1. The store casts to
        /// UInt16, so 70000 is kept as 4464 and -1 as 65535. newTaskID is bumped only when the
        /// incoming int differs from the stored value.
        /// </summary>
        public int StreamSpeed
        {

            get
            {
                return NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// The view's Loaded command goes through the same OPEN path, so showing the page is enough
        /// to start sending.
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
            // Parsing ignores case, so "open" also matches. A name outside MC_ApmGradientPageCmd,
            // or a parameter that is not a string, throws.
            MC_ApmGradientPageCmd cmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // The page thread is created only while tPage is null. Later OPENs only call
                    // mre.Set again, the counterpart of the Reset in CLOSE, so reopening does not
                    // add a second thread.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                    // newTaskID is bumped on OPEN even when the speed is unchanged, in the same
                    // way the setter bumps it on a change.
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
    public override void PageThread_Proc()
        {
                // When conn_index is -1, nothing is written and writeAddr stays where it is.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    // Bytes 0 and 1 hold the same constants in every mix-circle page shown. Byte 2
                    // is the value that differs between them, and it is 2 here.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 2;
                    // The speed is written little-endian. For 300 (0x012C), byte 3 gets 44 (0x2C)
                    // and byte 4 gets 1.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((StreamSpeed) >> 8);


                    // Moves to the next row and wraps at 512, so after row 511 the next packet
                    // goes into row 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
        }
    }
}

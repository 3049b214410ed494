/*
 * Keeps the GRADIENT lighting mode's speed and queues it in rows of the active HID connection's
 * send buffer. GradientSpeed passes through to NavigationViewModel.Instance.mixCircle.gradient and
 * increments newTaskID on real changes. OPEN creates the page thread once, calls mre.Set, sets
 * MC_Mode to GRADIENT and enables the page. CLOSE calls mre.Reset and disables it. Unlike the
 * sibling pages, PageThread_Proc takes the mode byte from the shared MC_Mode rather than a fixed
 * value.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MC65
{
    public class MC_GradientViewModel : ViewModelBase
    {
        private static MC_GradientViewModel _instance;
        /// <summary>
        /// Lazily created on the first read and cached; assigning the property replaces the cached
        /// object.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_GradientViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Cast to UInt16 on store, so 65540 becomes 4. An unchanged value skips the write and the
        /// newTaskID increment.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MC_GradientPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. An unrecognised name throws, and so does a parameter that is
            // not a string.
            switch ((MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true))
            {
                case MC_GradientPageCmd.OPEN:
                    // tPage is checked so that repeated opens do not create another page thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no row is written on this pass.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                // Byte 3 is read from NavigationViewModel.Instance.MC_Mode at write time, so it
                // holds whichever mode the most recent OPEN on any page stored, not necessarily
                // GRADIENT.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                // Low byte first: 400 (0x0190) gives 0x90 in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);
                // Wraps at 512, so the index after row 511 is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Keeps the speed for one mixed-circle lighting mode and, while the page is open, writes that
 * speed into a row of the connected device's send buffer. The value lives in
 * NavigationViewModel.Instance.mixCircle.apmGradient, not in this object, so anything else reading
 * that structure sees the same number. OPEN starts the page thread once, sets mre, selects
 * APM_GRADIENT as MC_Mode, bumps newTaskID and enables the page; CLOSE resets mre and disables it.
 * PageThread_Proc copies the current speed into one row per call and advances the ring index.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro96
{
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        static MC_ApmGradientViewModel vm;
        /// <summary>
        /// Created on the first read of Instance. The setter replaces it; assigning null makes the
        /// next read build a new one.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (vm == null)
                {
                    vm = new MC_ApmGradientViewModel();
                }
                return vm;
            }
            set => vm = value;
        }

        public int StreamSpeed
        {
            get => NavigationViewModel.Instance.mixCircle.apmGradient.speed1;
            set
            {
                // newTaskID is bumped only when the stored value really changes. The cast to
                // ushort wraps out-of-range input: 70000 is stored as 4464, and -1 as 65535.
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #region Cmd
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so the "open" sent by LoadedCmd_Execute matches OPEN. Text
            // that names no member throws.
            MC_ApmGradientPageCmd cmd = (MC_ApmGradientPageCmd)System.Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    {
                        if (tPage == null)
                        {
                            // PageThreadInit runs only while tPage is null, so repeated OPEN
                            // commands reuse the first thread.
                            PageThreadInit(30);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                        newTaskID++;

                        this.IsEnabled = true;
                    }
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    {
                        mre.Reset();
                        this.IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        public override void PageThread_Proc()
        {
            // When conn_index is -1 no device is selected and nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;
                // The speed is written low byte first. For example, 300 (0x012C) puts 0x2C in
                // column 4 and 0x01 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StreamSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The write index wraps at 512, so after row 511 the next row written is row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

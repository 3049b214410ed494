/*
 * Follows the same OPEN/CLOSE and send-buffer pattern as MB_WvViewModel, but for one mixCircle
 * mode with only a speed. StreamSpeed reads and writes mixCircle.apmGradient.speed1 on the shared
 * NavigationViewModel. OPEN makes APM_GRADIENT the current MC_Mode and sets mre, and CLOSE resets
 * it. PageThread_Proc writes the speed into the next row of the selected connection's send buffer.
 */
using System;
using System.Windows.Input;
namespace RenraDex.Keyboard.M64F
{
    public class MC_ApmGradientViewModel : RenraDex.Helpers.ViewModelBase
    {
        private static MC_ApmGradientViewModel instance = null;
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_ApmGradientViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// The ushort cast wraps values outside 0..65535 (70000 stores 4464); newTaskID is bumped
        /// only when the value differs from speed1.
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
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    this.newTaskID++;
                }
            }
        }
        /// <summary>
        /// The fixed command name sent here goes through PageCmd_Execute, which parses it
        /// case-insensitively into MC_ApmGradientPageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Throws for a non-string parameter or for a name that matches no
            // MC_ApmGradientPageCmd member.
            MC_ApmGradientPageCmd mC_ApmGradientPageCmd = (MC_ApmGradientPageCmd)System.Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (mC_ApmGradientPageCmd)
            {
            case MC_ApmGradientPageCmd.OPEN:
                // PageThreadInit runs only while tPage is null; later OPENs just repeat mre.Set().
                if (this.tPage == null)
                {
                    this.PageThreadInit(30);
                }
                this.mre.Set();
                // Writes MC_Mode, not the MB_Mode that the mixButtom pages use.
                NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                this.newTaskID++;
                this.IsEnabled = true;
                break;
            case MC_ApmGradientPageCmd.CLOSE:
                this.mre.Reset();
                this.IsEnabled = false;
                break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no row is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0, 1 and 3 get fixed values and bytes 4-5 the speed, low byte
                // first (StreamSpeed 258 gives 2, then 1); byte 2 is not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.StreamSpeed >> 8);
                // The index advances and wraps at 512 only after the row is filled, so index 511
                // is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

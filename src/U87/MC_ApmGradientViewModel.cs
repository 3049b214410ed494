/*
 * Edits the speed of one lighting effect and streams it to the connected keyboard. StreamSpeed
 * reads and writes NavigationViewModel.Instance.mixCircle.apmGradient directly. OPEN builds the
 * page thread once, resumes it, records this mode in MC_Mode and enables the page, while CLOSE
 * pauses the thread and disables the page. PageThread_Proc writes the mode bytes and the speed
 * into the current slot of the connected device's send buffer, then advances the slot.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.U87
{
    public class MC_ApmGradientViewModel : ViewModelBase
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
                return MC_ApmGradientViewModel.instance;
            }
            set
            {
                MC_ApmGradientViewModel.instance = value;
            }
        }

        #region MyRegion

        /// <summary>
        /// Stored as a ushort. The setter casts unchecked and increments newTaskID only on a real
        /// change, so assigning 65536 stores 0.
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
                    newTaskID++;
                }
            }
        }
        #endregion

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Define.OPEN);    //界面加载完毕后 开启页面
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse of the command name; a name outside MC_ApmGradientPageCmd
            // throws.
            MC_ApmGradientPageCmd cmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // Only the first OPEN builds the thread; each OPEN then resumes it, sets
                    // MC_Mode and increments newTaskID.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();  //线程继续执行
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
                    mre.Reset();    //线程暂停执行
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;         //灯效模式                    
                // This packet fills byte 3, not byte 2, with its sub-mode value.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;         //子模式

                // Low byte, then high byte: a speed of 1000 becomes 232 in byte 4 and 3 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;                    //速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // Each call fills one slot; writeAddr wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        public MC_ApmGradientViewModel()
        {
        }
    }
}

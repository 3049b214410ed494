/*
 * Keeps the speed of the APM gradient mode and turns it into output rows for the connected device.
 * StreamSpeed reads and writes speed1 in NavigationViewModel.Instance.mixCircle.apmGradient.
 * PageThread_Proc copies that speed into the current row of the device's sendBuf. Loading the page
 * sends OPEN, which starts the page thread once, sets mre, selects MC_MODE_CMD.APM_GRADIENT and
 * bumps newTaskID. CLOSE resets mre and clears IsEnabled.
 */
using System;

namespace RenraDex.Keyboard.Pro17
{
    public class MC_ApmGradientViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmGradientViewModel instance = null;
        /// <summary>
        /// The first get creates the shared instance. The setter can replace it, and a new one is
        /// built again only if null was assigned.
        /// </summary>
        public static MC_ApmGradientViewModel Instance //单列
        {
            get
            {
                if (instance == null) { instance = new MC_ApmGradientViewModel(); }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #region 构造函数
        public MC_ApmGradientViewModel()
        {

        }
        #endregion 构造函数

        //-----------------------------------------------------------------------
        #region 页面属性
        public int StreamSpeed
        {
            // speed1 is a ushort, so the setter's cast wraps ints that are out of range: 65537 is
            // stored as 1. newTaskID moves only when the new value differs from the stored one.
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        #endregion 页面属性

        //-----------------------------------------------------------------------------
        #region 事件响应
        #region Load卸载
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        #endregion Load卸载

        #region 页命令
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" matches OPEN. A name outside the enum throws
            // ArgumentException, and a parameter that is not a string throws InvalidCastException.
            MC_ApmGradientPageCmd pageCmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);

            switch (pageCmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    //启动线程
                    if (tPage == null) PageThreadInit(30);
                    // The thread is created only while tPage is still null, so reopening the page
                    // reuses the same thread. OPEN sets mre and CLOSE resets it.
                    mre.Set();

                    // MC_Mode on the shared navigation model is switched on every OPEN, not only
                    // the first one.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;

                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_ApmGradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
    
        //线程方法
        public override void PageThread_Proc()
        {
            // When conn_index is -1 nothing is written, and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;
                // The speed is written little-endian: a speed of 300 (0x012C) puts 0x2C in column
                // 4 and 0x01 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // writeAddr cycles through 512 rows: after row 511 it becomes 512, and the modulo
                // brings it back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion 页命令

        #endregion 事件响应
    }
}

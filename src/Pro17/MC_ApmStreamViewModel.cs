/*
 * Keeps the APM stream speed and writes it to the connected device from the page thread.
 * StreamSpeed is a pass-through to speed1 in NavigationViewModel.Instance.mixCircle.apmStream.
 * PageThread_Proc writes that speed into one sendBuf row per call. OPEN starts the thread once,
 * sets mre, selects APM_STREAM and bumps newTaskID. CLOSE resets mre and disables the page.
 */
using System;

namespace RenraDex.Keyboard.Pro17
{
    public class MC_ApmStreamViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmStreamViewModel instance = null;
        /// <summary>
        /// Lazily created on first get. The setter may swap in another instance or null.
        /// </summary>
        public static MC_ApmStreamViewModel Instance //单列
        {
            get
            {
                if (instance == null) { instance = new MC_ApmStreamViewModel(); }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #region 构造函数
        public MC_ApmStreamViewModel()
        {

        }
        #endregion 构造函数

        //-----------------------------------------------------------------------
        #region 页面属性
        public int StreamSpeed
        {
            // The value is stored as a ushort, so ints outside 0 to 65535 wrap. Writing the same
            // speed again leaves newTaskID unchanged.
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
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
            // Case is ignored. Unknown names throw ArgumentException, and a value that is not a
            // string throws InvalidCastException.
            MC_ApmStreamPageCmd pageCmd = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);

            switch (pageCmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    //启动线程
                    if (tPage == null) PageThreadInit(30);
                    // Only the first OPEN creates the thread, because tPage stays set afterwards.
                    // CLOSE undoes this Set with Reset.
                    mre.Set();

                    // Reselected on every OPEN, so returning to this page switches the shared mode
                    // back to APM_STREAM.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;

                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        //线程方法
        public override void PageThread_Proc()
        {
            // With no connection (-1) the method writes nothing and leaves writeAddr alone.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                // Column 3 is 0x02 on this page. Columns 0 and 1 carry the same bytes as the other
                // pages here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x02;
                // A speed of 50 (0x0032) gives 0x32 in column 4 and 0x00 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // After row 511, writeAddr reaches 512 and the modulo wraps it to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion 页命令

        #endregion 事件响应

    }
}

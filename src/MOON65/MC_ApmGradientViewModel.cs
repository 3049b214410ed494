/*
 * Exposes the stream speed of one circle lighting effect, stored in
 * NavigationViewModel.Instance.mixCircle.apmGradient, and copies it into the connected device's
 * outgoing HID buffer. A speed change and the OPEN command both increment newTaskID. OPEN also
 * starts the page thread once, sets mre, selects this effect in MC_Mode and enables the page.
 * CLOSE resets mre and disables the page. PageThread_Proc writes one row at writeAddr and advances
 * it around a ring of 512 rows.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.MOON65
{
    //**************************************
    //抽象类ViewModelBase
    //-初始化操作：
    //-绑定数据变化
    //**************************************
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read; the public setter lets callers replace it.
        /// </summary>
        private static MC_ApmGradientViewModel _instance;
        /// <summary>
        /// 获取当前视图模型单例实例
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_ApmGradientViewModel();//如果没有实例则创建一个实例
                }

                return _instance;//返回当前实例
            }

            set
            {
                _instance = value;
            }
        }

        //当前视图模型用到的并需要和UI交互的属性和字段
        public int StreamSpeed
        {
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

        //业务逻辑函数
        public override void LoadedCmd_Execute(Object parameter)
        {
            // PAGE_CMD_INIT is parsed as mc_apm_gradient_page_cmd below; a member other than OPEN
            // or CLOSE has no effect here.
            PageCmd.Execute(GlobalValue.PAGE_CMD_INIT);
        }

        public override bool PageCmd_CanExecute(Object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(Object parameter)
        {
            //判断参数
            mc_apm_gradient_page_cmd cmd = (mc_apm_gradient_page_cmd)System.Enum.Parse(typeof(mc_apm_gradient_page_cmd), (String)parameter, true);

            switch (cmd)
            {
                case mc_apm_gradient_page_cmd.OPEN:
                    // Only the first OPEN creates the thread; later ones reuse it.
                    if (tPage == null)
                    {
                        PageThreadInit(30);//初始化线程
                    }

                    mre.Set();
                    // Selects the mode in MC_Mode, not MB_Mode, so it sits beside whichever MB
                    // mode is current.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case mc_apm_gradient_page_cmd.CLOSE:
                    // CLOSE keeps the thread and clears the signal and the enabled flag.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Writes nothing while no device is connected (conn_index is -1).
            if (NavigationViewModel.Instance.conn_index != -1)//如果处于已连接状态
            {
                // Sets bytes 0, 1 and 3 to fixed values and leaves byte 2 and everything after
                // byte 5 as the row held them before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;
                // Speed goes low byte first: 1000 gives 232 in byte 4 and 3 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Moves to the next row and wraps from 512 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

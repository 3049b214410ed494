/*
 * Drives the U87 gradient page, which has only a speed setting, held in mixButtom.gradient of the
 * shared NavigationViewModel. Opening through PageCmd starts the page thread once, sets GRADIENT
 * as the mode and bumps newTaskID; closing resets mre. PageThread_Proc writes a short packet into
 * the current send-buffer row of the connected device, with no colour bytes.
 */
using System;
using System.Windows;
using System.Windows.Input;


namespace RenraDex.Keyboard.U87
{
    /// <summary>
    /// 渐变模式视图模型
    /// </summary>
    public class MB_GradientViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Built on first access to Instance; assigning null through the setter makes the next read
        /// create a new one.
        /// </summary>
        private static MB_GradientViewModel instance;
        /// <summary>
        /// 静态实例
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_GradientViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// 渐变速度
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.gradient.speed1; }
            set
            {
                // The stored field is a ushort, so 65536 is stored as 0. Writes that match the
                // current value leave newTaskID alone.
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Load reuses the PageCmd path with a fixed string from HiddenStrings.Get, which must
            // name an MB_GradientPageCmd member.
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        /// <summary>
        /// 指令检查
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// 指令操作
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The case-insensitive parse throws on unknown or null names, and the cast throws on
            // non-string parameters.
            MB_GradientPageCmd pageCmd = (MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                //模式打开
                case MB_GradientPageCmd.OPEN:
                    // PageThreadInit runs only the first time, while tPage is still null.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                //模式关闭
                case MB_GradientPageCmd.CLOSE:
                    // The gradient settings and the thread object survive a close.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        /// <summary>
        /// 页面动态效果处理
        /// </summary>
        public override void PageThread_Proc()
        {
            // With no selected connection (index -1), no packet is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 is this page's constant 4, not read from the shared mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 4;



                // Bytes 4 and 5 hold the low and high bytes of the speed: 1000 gives 232 and 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                // The write position wraps modulo 512, so rows are reused from 0 after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

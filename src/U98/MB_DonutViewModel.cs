/*
 * Backs the donut lighting page. Its bound properties hold no state of their own: they read and
 * write the donut settings in NavigationViewModel.Instance.mixButtom.donut. The OPEN command
 * starts the inherited page thread and enables the page. PageThread_Proc then packs speed, custom
 * flag and colour into the next row of the connected device's send buffer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.U98
{
    public class MB_DonutViewModel : ViewModelBase
    {
        #region 单例
        private static MB_DonutViewModel _instance;
        /// <summary>
        /// Created on first get. The setter can swap in another instance, which later gets return.
        /// </summary>
        public static MB_DonutViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_DonutViewModel();
                }
                return _instance;
            }
            set => _instance = value;
        }
        #endregion

        #region 绑定量
        //甜甜圈速度
        public int DonutSpeed 
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.speed1;
            }
            set
            {
                // The int is narrowed with a cast that is unchecked in the default context, so
                // out-of-range input wraps: 70000 is stored as 4464 and -1 as 65535. newTaskID
                // rises only when the compare finds a difference.
                if (NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (UInt16)value;
                    newTaskID ++ ;
                }
            }
        }
        //甜甜圈颜色
        public System.Windows.Media.SolidColorBrush DonutColor //灯珠颜色
        {
            get
            {
                // Each read builds a new opaque brush from the stored r, g and b bytes, so
                // changing the returned brush leaves the stored colour alone.
                System.Windows.Media.Color a_color = System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r,
                                                                                         NavigationViewModel.Instance.mixButtom.donut.g,
                                                                                         NavigationViewModel.Instance.mixButtom.donut.b );
                System.Windows.Media.SolidColorBrush use_color = new System.Windows.Media.SolidColorBrush(a_color);
                return use_color;
            }
            set
            {
                // Writes are dropped while IsEnabled is false, so a colour set before OPEN or
                // after CLOSE is lost. Only R, G and B are compared and stored, and alpha is
                // ignored.
                if(IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R ||
                       NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G ||
                       NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.donut.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.donut.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.donut.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        //自定义颜色打开
        public byte IsCustomRGB      
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB;
            }
            set
            {
                // Unlike the other setters, this one bumps newTaskID even when the value is
                // unchanged.
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                newTaskID ++ ;
            }
        }
        #endregion

        #region 命令
        public override void LoadedCmd_Execute(object parameter) //加载页面时调用
        {
            PageCmd.Execute(MB_DonutPageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_DonutPageCmd member, matched
            // case-insensitively. Any other string makes Enum.Parse throw.
            switch ((MB_DonutPageCmd)Enum.Parse(typeof(MB_DonutPageCmd), (string)parameter, true))
            {
                // OPEN starts the page thread only when tPage is still null. It enables the page
                // last, so colour writes are accepted only after the mode and newTaskID are set.
                case MB_DonutPageCmd.OPEN:
                    if (tPage == null) PageThreadInit(30);///不启动的话访问SendData就来不及
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.DONUT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                // CLOSE undoes only mre and IsEnabled. The thread, MB_Mode and newTaskID stay as
                // they are.
                case MB_DonutPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1. Otherwise the row at writeAddr gets fixed
            // bytes 0 to 2, the speed low byte first in 4 and 5, the flag in 8 and the colour in 9
            // to 11. Bytes 3, 6 and 7 keep their old contents. Example: speed 300 (0x012C) gives
            // byte 4 = 0x2C and byte 5 = 0x01.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                //页面功能设置
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,2] = 0x13;

                //数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,4] = (byte)(DonutSpeed & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,5] = (byte)((DonutSpeed >> 0x08) & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,9] = DonutColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,10] = DonutColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,11] = DonutColor.Color.B;

                // The index advances only after the whole row is written. It then wraps so 511
                // steps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion

        public MB_DonutViewModel()
        {
        }
    }
}

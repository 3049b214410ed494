/*
 * Keeps the speed, colour and colour-mode settings for the mixed-circle blink effect and queues
 * them as one send record. Each property reads and writes a field of mixCircle.blink on
 * NavigationViewModel.Instance and bumps the inherited newTaskID when it writes. OPEN starts the
 * page thread once, sets mre, selects BLINK as MC_Mode and bumps newTaskID, while CLOSE resets mre
 * and disables the page. PageThread_Proc writes effect code 8, the speed, the colour mode and the
 * RGB channels into the next slot of the 512-slot send ring of the fastConnList entry chosen by
 * conn_index.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro21
{
    public class MC_BlinkViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the public setter lets callers replace it.
        /// </summary>
        private static MC_BlinkViewModel _instance;
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MC_BlinkViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        //呼吸--速度
        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            set
            {
                // Writing an equal speed leaves newTaskID unchanged, so only real changes are
                // counted.
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so in an unchecked context 70000 is
                    // stored as 4464.
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID += 1;
                }
            }
        }
        //呼吸--颜色
        public SolidColorBrush BlinkColor
        {
            // Each read builds a new opaque brush from the stored r, g and b bytes, so changing a
            // returned brush does not touch the stored colour; only assigning the property does.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b)); }
            set
            {
                // Only the three colour channels are compared and stored; the alpha of the
                // incoming brush is ignored, so a brush that differs only in alpha leaves
                // newTaskID unchanged.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID += 1;
                }
            }
        }

        //呼吸--颜色选择模式
        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB; }
            // Unlike speed and colour, this setter bumps newTaskID even when the new value equals
            // the stored one.
            set { NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value; newTaskID += 1; }
        }

        public override void LoadedCmd_Execute(object parameter)
        {//加载页面
            // Page load is routed through PageCmd with "OPEN", the same command an explicit open
            // uses.
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        { return true; }
        /// <summary>
        /// The parameter must be a string naming an MC_BlinkPageCmd member, matched without regard
        /// to case; a non-string throws InvalidCastException and an unknown name throws
        /// ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            //解析参数
            var arg = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            //执行对应命令
            switch (arg)
            {
                case MC_BlinkPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is null, so a repeated OPEN reuses the
                    // existing page thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;//呼吸模式
                    // newTaskID is bumped on every open as well as on each property change.
                    newTaskID += 1;
                    IsEnabled = true;
                    break;
                case MC_BlinkPageCmd.CLOSE:
                    // CLOSE leaves tPage, MC_Mode and the stored settings as they are; only mre
                    // and IsEnabled change.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Every byte of one call goes into the row at the current writeAddr; indexes 2, 6
                // and 7 and those above 11 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;//长度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;//设置鼠标特效
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;//特效
                // The speed goes out low byte first across indexes 4 and 5, so a speed of 300
                // becomes 44 then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;//参数1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);//参数2
                // The colour mode is copied as stored, with no check on its value.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;//参数5，颜色模式选择
                // Each of the three reads builds a fresh brush from the stored r, g and b, so
                // indexes 9 to 11 carry the stored channels in R, G, B order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;//参数6
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;//参数7
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;//参数8
                // The write index wraps after slot 511: 511 advances to 512 and is folded back to
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

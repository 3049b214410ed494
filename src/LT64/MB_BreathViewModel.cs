/*
 * Edits the breathing-light settings in NavigationViewModel.Instance.mixButtom.breath and queues
 * them for the connected device. The speed, colour and custom-RGB properties pass through to that
 * shared structure, and accepted changes increment newTaskID. OPEN creates the worker on first
 * use, wakes it, sets the navigation mode to BREATH and enables the page; CLOSE resets mre and
 * disables it. PageThread_Proc writes one send-ring row from the current values whenever a
 * connection index is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SD = System.Drawing;

namespace RenraDex.Keyboard.LT64
{
    public class MB_BreathViewModel : RenraDex.Helpers.ViewModelBase
    {
        private static MB_BreathViewModel instance;
        /// <summary>
        /// Built lazily on the first read of Instance; the setter can swap in another object.
        /// </summary>
        public static MB_BreathViewModel Instance { get { if (instance == null) instance = new MB_BreathViewModel(); return instance; } set => instance = value; }
        
        /// <summary>
        /// The setter casts to ushort, keeping the low 16 bits: 65536 is stored as 0. An equal
        /// value is not stored again and does not increment newTaskID.
        /// </summary>
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BreathColor
        {
            // A new brush is built on every read from the stored r, g and b, with alpha 255.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b)); }
            set
            {
                // Colour changes made while the page is disabled are ignored, so the stored colour
                // survives until OPEN sets IsEnabled again.
                if (IsEnabled == true)
                {
                    // newTaskID changes only if at least one of the three channels differs; alpha
                    // is never compared or stored.
                    if ((NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB; }
            set
            {
                // This setter stores the value and increments newTaskID on every call, with no
                // equality or IsEnabled check.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }
        
        //多线程时本函数只会执行一次
        //切换到新的页面后，装载该页并显示时执行
        //当切换到其他页面时，本页和装载的新页均不会卸载，也不会执行LoadedCmd函数
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when matching the command name; unknown names throw
            // ArgumentException and non-string parameters fail the cast.
            MB_BreathPageCmd cmdEnum = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true);
            switch (cmdEnum)
            {
                case MB_BreathPageCmd.OPEN:         //只读，但是要根据连接状态生成的菜单会包含该值，所以一定要有
                    {
                        //新任务没有启动，说明线程还没创建，那就新建一个线程
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();//激活线程
                        //指明当前为呼吸模式
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_BreathPageCmd.CLOSE:
                    // The worker object stays in tPage, so the next OPEN reuses it.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With conn_index at -1 no row is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 to 2 are 8, 5 and 3, bytes 4 and 5 the speed, byte 8 the custom-RGB flag
                // and bytes 9 to 11 the colour. Bytes 3, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
                // The low byte comes first: a speed of 1000 gives byte 4 = 232 and byte 5 = 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);    //速度

                // The flag byte is copied as stored; the colour bytes that follow are written
                // whatever its value.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                // writeAddr moves to the next row and wraps to 0 after row 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

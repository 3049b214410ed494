/*
 * Edits the cross lighting settings in NavigationViewModel.Instance.mixButtom.cross and queues
 * them for the connected device. Speed, colour and the custom-RGB flag pass straight through to
 * that shared structure, and accepted changes increment newTaskID. OPEN creates the worker when
 * none exists, wakes it, sets the navigation mode to CROSS and enables the page; CLOSE resets mre
 * and disables it. PageThread_Proc, while conn_index is set, writes the current values into one
 * row of the connection's send ring and advances writeAddr.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SD = System.Drawing;

namespace RenraDex.Keyboard.LT64
{
    public class MB_CrossViewModel : RenraDex.Helpers.ViewModelBase
    {
        private static MB_CrossViewModel instance;
        /// <summary>
        /// Created on the first read of Instance while null; the setter may replace the instance.
        /// </summary>
        public static MB_CrossViewModel Instance { get { if (instance == null) instance = new MB_CrossViewModel(); return instance; } set => instance = value; }
        
        /// <summary>
        /// The stored field is a ushort, so values wrap modulo 65536: 65537 is stored as 1. Only a
        /// differing value increments newTaskID.
        /// </summary>
        public int CrossSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.cross.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.cross.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.cross.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush CrossColor
        {
            // Every read makes a new brush from the stored r, g and b, always with alpha 255.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.cross.r, NavigationViewModel.Instance.mixButtom.cross.g, NavigationViewModel.Instance.mixButtom.cross.b)); }
            set
            {
                // Disabled pages ignore colour edits, so the colour held before CLOSE is what the
                // next OPEN shows.
                if (IsEnabled == true)
                {
                    // All three channels are stored together once any one of them differs; alpha
                    // plays no part.
                    if ((NavigationViewModel.Instance.mixButtom.cross.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.cross.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.cross.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.cross.isCustomRGB; }
            set
            {
                // No equality or IsEnabled check applies, so each set increments newTaskID.
                NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value;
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
            // Case-insensitive parse; unknown names throw ArgumentException and a non-string
            // parameter fails the cast.
            MB_CrossPageCmd cmdEnum = (MB_CrossPageCmd)Enum.Parse(typeof(MB_CrossPageCmd), (string)parameter, true);
            switch (cmdEnum)
            {
                case MB_CrossPageCmd.OPEN:         //只读，但是要根据连接状态生成的菜单会包含该值，所以一定要有
                    {
                        //新任务没有启动，说明线程还没创建，那就新建一个线程
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();//激活线程
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.CROSS;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_CrossPageCmd.CLOSE:
                    // tPage is kept, so the next OPEN reuses the same worker.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the whole packet, leaving writeAddr unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 to 2 are 8, 5 and 14, bytes 4 and 5 the speed, byte 8 the custom-RGB
                // flag and bytes 9 to 11 the colour. Bytes 3, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 14;

                // Little-endian split: a speed of 512 gives byte 4 = 0 and byte 5 = 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)CrossSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(CrossSpeed >> 8);    //速度

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // CrossColor builds a new brush for each channel read, all from the same stored
                // values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;

                // Moves to the next of the 512 rows, wrapping from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

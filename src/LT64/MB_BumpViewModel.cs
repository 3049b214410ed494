/*
 * Edits the bump lighting settings in NavigationViewModel.Instance.mixButtom.bump and sends them
 * to the connected device through its send ring. The properties read and write that shared
 * structure directly, and accepted changes increment newTaskID. OPEN starts the page worker on
 * first use, wakes it, selects BUMP as the navigation mode and enables the page; CLOSE resets mre
 * and disables the page. While a connection index is set, PageThread_Proc copies speed, flag and
 * colour into one ring row and advances writeAddr.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SD = System.Drawing;

namespace RenraDex.Keyboard.LT64
{
    public class MB_BumpViewModel : RenraDex.Helpers.ViewModelBase
    {
        private static MB_BumpViewModel instance;
        /// <summary>
        /// The shared instance is built the first time Instance is read while empty, and can be
        /// replaced through the setter.
        /// </summary>
        public static MB_BumpViewModel Instance { get { if (instance == null) instance = new MB_BumpViewModel(); return instance; } set => instance = value; }
        
        /// <summary>
        /// Values are narrowed to ushort: 70000 becomes 4464 and -1 becomes 65535. Setting the
        /// value already held leaves newTaskID alone.
        /// </summary>
        public int BumpSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.bump.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.bump.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.bump.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BumpColor
        {
            // Each read yields a new opaque brush built from the stored r, g and b.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.bump.r, NavigationViewModel.Instance.mixButtom.bump.g, NavigationViewModel.Instance.mixButtom.bump.b)); }
            set
            {
                // The colour is only accepted while the page is enabled; between CLOSE and the
                // next OPEN, bound colour edits are dropped.
                if (IsEnabled == true)
                {
                    // Any single channel differing is enough to store all three and increment
                    // newTaskID.
                    if ((NavigationViewModel.Instance.mixButtom.bump.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.bump.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.bump.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.bump.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.bump.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.bump.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.bump.isCustomRGB; }
            set
            {
                // Stored and counted on every set, even for a repeated value, and regardless of
                // IsEnabled.
                NavigationViewModel.Instance.mixButtom.bump.isCustomRGB = value;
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
            // Name matching is case-insensitive; an unknown name throws ArgumentException and a
            // non-string parameter fails the cast.
            MB_BumpPageCmd cmdEnum = (MB_BumpPageCmd)Enum.Parse(typeof(MB_BumpPageCmd), (string)parameter, true);
            switch (cmdEnum)
            {
                case MB_BumpPageCmd.OPEN:         //只读，但是要根据连接状态生成的菜单会包含该值，所以一定要有
                    {
                        //新任务没有启动，说明线程还没创建，那就新建一个线程
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();//激活线程
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BUMP;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_BumpPageCmd.CLOSE:
                    // The worker is left in tPage, so reopening wakes it instead of creating a
                    // second one.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // When no connection is selected (-1), nothing is written to any ring.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 to 2 are 8, 5 and 15, bytes 4 and 5 the speed, byte 8 the custom-RGB
                // flag and bytes 9 to 11 the colour. Bytes 3, 6 and 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 15;

                // Low byte first: a speed of 258 gives byte 4 = 2 and byte 5 = 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);    //速度

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // BumpColor builds a fresh brush on each of the three reads, all taken from the
                // same stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;

                // Next row, wrapping to 0 after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

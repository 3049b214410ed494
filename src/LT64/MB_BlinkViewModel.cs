/*
 * Edits the blink lighting settings held in NavigationViewModel.Instance.mixButtom.blink and sends
 * them to the connected device. Speed, colour, custom-RGB flag and direction read and write
 * straight through to that shared structure, and each accepted change increments newTaskID. OPEN
 * starts or wakes the page worker, switches the navigation mode to BLINK and enables the page;
 * CLOSE resets mre and disables it. While a connection index is set, PageThread_Proc packs the
 * current values into one row of that connection's send ring and advances the write position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SD = System.Drawing;

namespace RenraDex.Keyboard.LT64
{
    public class MB_BlinkViewModel : RenraDex.Helpers.ViewModelBase
    {
        private static MB_BlinkViewModel instance;
        /// <summary>
        /// Built on the first read of Instance while none exists; the setter can replace it.
        /// </summary>
        public static MB_BlinkViewModel Instance { get { if (instance == null) instance = new MB_BlinkViewModel(); return instance; } set => instance = value; }
        
        /// <summary>
        /// Stored as a ushort, so only the low 16 bits are kept: 70000 is stored as 4464 and -1 as
        /// 65535. The comparison runs before the cast, so setting 70000 a second time still
        /// increments newTaskID.
        /// </summary>
        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.blink.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.blink.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BlinkColor
        {
            // Each read builds a new brush from the stored r, g and b. Color.FromRgb gives alpha
            // 255 every time.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.blink.r, NavigationViewModel.Instance.mixButtom.blink.g, NavigationViewModel.Instance.mixButtom.blink.b)); }
            set
            {
                // While the page is disabled (before OPEN or after CLOSE), a new colour is dropped
                // and the stored one is kept. Only R, G and B are stored; the alpha of the
                // incoming colour is ignored.
                if (IsEnabled == true)
                {
                    // A colour equal in all three channels changes nothing and leaves newTaskID as
                    // it was.
                    if ((NavigationViewModel.Instance.mixButtom.blink.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.blink.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.blink.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.blink.isCustomRGB; }
            set
            {
                // Unlike speed and colour, this setter increments newTaskID even when the value is
                // unchanged, and it does not check IsEnabled.
                NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value;
                newTaskID++;
            }
        }
        public byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.blink.dir; }
            set
            {
                // As with IsCustomRGB, neither an equality check nor IsEnabled applies here.
                NavigationViewModel.Instance.mixButtom.blink.dir = value;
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
            // Matching ignores case. An unknown name throws ArgumentException, and a non-string
            // parameter fails the cast.
            MB_BlinkPageCmd cmdEnum = (MB_BlinkPageCmd)Enum.Parse(typeof(MB_BlinkPageCmd), (string)parameter, true);
            switch (cmdEnum)
            {
                case MB_BlinkPageCmd.OPEN:         //只读，但是要根据连接状态生成的菜单会包含该值，所以一定要有
                    {
                        //新任务没有启动，说明线程还没创建，那就新建一个线程
                        if (tPage == null) PageThreadInit(30);
                        mre.Set();//激活线程
                        // MB_Mode is shared: the associate, blink, breath, bump and cross pages
                        // each write their own mode here on OPEN, so the last page opened wins.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BLINK;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_BlinkPageCmd.CLOSE:
                    // tPage is kept, so reopening the page reuses the same worker.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 to 2 are 8, 5 and 18, byte 3 is the direction, bytes 4 and 5
                // the speed, byte 8 the custom-RGB flag and bytes 9 to 11 the colour. Bytes 6 and
                // 7 are not written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 18;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // The speed goes low byte first: 300 gives byte 4 = 44 and byte 5 = 1. Since
                // speed1 is a ushort, both bytes together carry the whole value.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);    //速度

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // BlinkColor builds a new brush on each of these three reads, all from the same
                // stored channels.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

                // Advances to the next row, wrapping from 511 back to 0 so the ring holds 512
                // rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

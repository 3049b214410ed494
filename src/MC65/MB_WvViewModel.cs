/*
 * Holds the wv button-light settings and streams them to the connected device. Its properties read
 * and write NavigationViewModel.Instance.mixButtom.wv directly, keeping no copy of their own, and
 * bump newTaskID when they change. PageCmd OPEN starts the page thread once, sets mre, switches
 * MB_Mode to WV and enables editing; CLOSE resets mre and disables editing. PageThread_Proc packs
 * speed, colour mode and RGB into one row of the active connection's send buffer and moves that
 * buffer's write pointer.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    /// <summary>
    /// 按钮灯光 振动 ViewModel
    /// </summary>
    public class MB_WvViewModel : ViewModelBase
    {
        /// <summary>
        /// Built on the first read of Instance; assigning null through the setter makes the next
        /// read build a fresh one.
        /// </summary>
        private static MB_WvViewModel instance = null;
        public static MB_WvViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_WvViewModel();
                return instance;
            }
            set { MB_WvViewModel.instance = value; }
        }

        public int WvSpeed                                   //速度
        {
            get => NavigationViewModel.Instance.mixButtom.wv.speed1;
            set
            {
                // Stored as ushort, so in the default unchecked context only the low 16 bits stay:
                // 65541 is kept as 5. newTaskID moves only when the stored value really differs.
                if (NavigationViewModel.Instance.mixButtom.wv.speed1 != value)
                {
                     NavigationViewModel.Instance.mixButtom.wv.speed1 = (ushort)value;
                    this.newTaskID++;
                }
            }
        }
        public SolidColorBrush WvColor                          //颜色
        {
            // Builds a new brush from the three stored bytes on each read.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.wv.r, NavigationViewModel.Instance.mixButtom.wv.g, NavigationViewModel.Instance.mixButtom.wv.b));
            set
            {
                // IsEnabled is set true by OPEN and false by CLOSE below, so colour writes outside
                // that window are dropped; newTaskID moves only if R, G or B differs.
                if (this.IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R || NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G || NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B;
                        this.newTaskID++;
                    }
                }
            }
        }

        public byte IsCustomRGB                                      // 单色还是多色
        {
            get => NavigationViewModel.Instance.mixButtom.wv.isCustomRGB;
            set
            {
                 // There is no equality check here, so assigning the current value still bumps
                 // newTaskID.
                 NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value;
                this.newTaskID++;
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case; a non-string parameter fails the cast and a name not in
            // MB_WvPageCmd makes Enum.Parse throw.
            MB_WvPageCmd pageCmd = (MB_WvPageCmd)Enum.Parse(typeof(MB_WvPageCmd), (String)parameter, true);
            switch (pageCmd)
            {
                case MB_WvPageCmd.OPEN:
                    // The page thread is created only on the first OPEN; later OPENs reuse it.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();                                     //设置标志位，加快页面响应时间
                    NavigationViewModel.Instance.MB_Mode = (ushort)MB_MODE_CMD.WV;
                    this.newTaskID++;
                    // Set last, so the colour setter starts accepting values only after the mode
                    // and the thread are in place.
                    this.IsEnabled = true;
                    break;
                case MB_WvPageCmd.CLOSE:
                    this.mre.Reset();                                   //重置标志位
                    this.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {          
            // A conn_index of -1 means no device is selected, and then nothing is written.
            if (NavigationViewModel.Instance.conn_index != -1)       //如果有链接
            {
                // Row layout: byte 0 head, 1 target MB, 2 mode WV, 4–5 speed low byte first, 8
                // colour mode, 9–11 R, G, B. Bytes 3, 6 and 7 are not written and keep what that
                // row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.MB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.WV;                  //第二字节为设置的类型
                // A speed of 300 goes out as byte 4 = 44 (300 & 0xFF) and byte 5 = 1 (300 >> 8).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(this.WvSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((this.WvSpeed) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.WvColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.WvColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.WvColor.Color.B;
                // writeAddr picks the row (the first index of data) and wraps at 512, so after row
                // 511 the next packet lands in row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;       //自己写，自己移动写指针
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Edits the blink effect of the M64F mix button and streams its settings to the device. Its
 * properties read and write NavigationViewModel.Instance.mixButtom.blink directly, so the values
 * are shared state, and each accepted change bumps newTaskID. OPEN starts the page worker once,
 * selects the blink mode in NavigationViewModel.MB_Mode and enables the page; CLOSE resets mre and
 * disables it. PageThread_Proc packs direction, speed, the custom-color flag and RGB into one slot
 * of the active connection's send ring and advances its write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Interaction logic for MB_BlinkView.xaml
    /// </summary>
    public class MB_BlinkViewModel : ViewModelBase
    {
        private static MB_BlinkViewModel m_instance = null;

        /// <summary>
        /// Created on first read and reused afterwards; assigning null makes the next read build a
        /// new one.
        /// </summary>
        public static MB_BlinkViewModel Instance
        {
            get
            {
                if (MB_BlinkViewModel.m_instance == null)
                {
                    MB_BlinkViewModel.m_instance = new MB_BlinkViewModel();
                }
                return MB_BlinkViewModel.m_instance;
            }
            set
            {
                MB_BlinkViewModel.m_instance = value;
            }
        }



        //频率  1~65535  1000为基准值
        public int BlinkSpeed
        {
            get
            {
                // Reads straight from the shared blink settings, so a change made elsewhere shows
                // up on the next read.
                return NavigationViewModel.Instance.mixButtom.blink.speed1;
            }

            set
            {
                // Compares first, so writing the current value again does not bump newTaskID.
                if (NavigationViewModel.Instance.mixButtom.blink.speed1 != value)
                {
                    // The cast keeps only the low 16 bits: 70000 is stored as 4464, and -1 as
                    // 65535.
                    NavigationViewModel.Instance.mixButtom.blink.speed1 = (UInt16)value;
                    this.newTaskID++;               //imply update
                }

            }
        }

        //RGB  ST_RGB_WAVE
        public SolidColorBrush BlinkColor
        {
            get
            {
                // Builds a new brush on every read from the stored r, g and b bytes; no brush
                // object is kept.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.blink.r, NavigationViewModel.Instance.mixButtom.blink.g, NavigationViewModel.Instance.mixButtom.blink.b));
            }

            set
            {
                // Writes are dropped while the page is not enabled, so before OPEN or after CLOSE
                // a binding update cannot change the shared color.
                if (IsEnabled == true)
                {
                    // Only R, G and B are compared; the incoming alpha is ignored and never
                    // stored.
                    if ((NavigationViewModel.Instance.mixButtom.blink.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.blink.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.blink.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;

                        this.newTaskID++;               //imply update
                    }
                }
            }
        }

        //Custom RGB  自定义RGB 0:Reset  1:Custom
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.isCustomRGB;
            }

            set
            {
                // Unlike speed and color, there is no compare here, so every write bumps newTaskID
                // even with the same value.
                NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value;
                this.newTaskID++;               //imply update
            }
        }

        //block  controlled_by_dir_bit_bit  0:Left-Right闪灭  1:Up-Down闪灭
        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.blink.dir;
            }

            set
            {
                // Like IsCustomRGB: no compare and no IsEnabled check, so every write bumps
                // newTaskID.
                NavigationViewModel.Instance.mixButtom.blink.dir = value;
                this.newTaskID++;               //imply update
            }
        }



        //public class - UserControl.Loaded 页面启动
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the view opens the page by executing PageCmd with the string OPEN.
            this.PageCmd.Execute("OPEN");
        }

        //override - 页面状态管理  CanExecute/Execute
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Every command is allowed; only OPEN and CLOSE have cases below.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A parameter that is not a string throws InvalidCastException here.
            string mode = (string)parameter;
            // Case-insensitive parse; a name not in MB_BlinkPageCmd throws ArgumentException, and
            // a parsed name other than OPEN or CLOSE falls through the switch with no effect.
            MB_BlinkPageCmd pageCmd = (MB_BlinkPageCmd)Enum.Parse(typeof(MB_BlinkPageCmd), mode, true);

            switch (pageCmd)
            {
                case MB_BlinkPageCmd.OPEN:

                    // The worker is created only on the first OPEN; later opens reuse it.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();                                             //手动命令工作中


                    // Marks blink as the active mix-button mode in shared state; the page opened
                    // last wins.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BLINK;   //ATTENTION

                    this.newTaskID++;              //触发prop变化序号, 获取属性需要
                    this.IsEnabled = true;         //(监听模式HomeBtn激活; 页面状态OPEN)
                    break;
                case MB_BlinkPageCmd.CLOSE:
                    // Pairs with mre.Set in OPEN; the worker object itself is kept.
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }



        //public class - HID传输工作线程 /override
        public override void PageThread_Proc()
        {
            // When conn_index is -1 nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)                                  //ST_HID_FAST_ID == ST_HID_ID   check
            {
                // Bytes 0 to 2 of the slot are fixed; byte 2 is the one that differs between the
                // mix-button pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x12;
                // Byte 3 carries Dir; the breath, bump and cross pages leave this byte unset.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
                // Speed goes little-endian into bytes 4 and 5: 1000 is 0x03E8, giving 0xE8 then
                // 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(BlinkSpeed >> 8);
                // Bytes 6 and 7 are not written; byte 8 holds the custom-color flag.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Bytes 9 to 11 take R, G and B in that order, each read building a new brush from
                // the stored bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

                // Advance, then wrap: writeAddr 511 becomes 0, so it stays in 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Edits the bump effect of the M64F mix button and streams its settings to the device. BumpSpeed,
 * BumpColor and IsCustomRGB wrap NavigationViewModel.Instance.mixButtom.bump, so they read and
 * write shared state directly and bump newTaskID on each accepted change. OPEN creates the page
 * worker on first use, sets MB_Mode to bump and enables the page; CLOSE resets mre and disables
 * it. PageThread_Proc writes speed, the custom-color flag and RGB into the current slot of the
 * active connection's send ring and moves the write index on.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Interaction logic for MB_BumpView.xaml
    /// </summary>
    public class MB_BumpViewModel : ViewModelBase
    {
        private static MB_BumpViewModel m_instance = null;

        /// <summary>
        /// Created on first read and reused afterwards; assigning null causes a fresh instance on
        /// the next read.
        /// </summary>
        public static MB_BumpViewModel Instance
        {
            get
            {
                if (MB_BumpViewModel.m_instance == null)
                {
                    MB_BumpViewModel.m_instance = new MB_BumpViewModel();
                }
                return MB_BumpViewModel.m_instance;
            }
            set
            {
                MB_BumpViewModel.m_instance = value;
            }
        }



        //频率  1~65535  1000为基准值
        public int BumpSpeed
        {
            get
            {
                // Always reflects the shared bump settings, including changes made elsewhere.
                return NavigationViewModel.Instance.mixButtom.bump.speed1;
            }

            set
            {
                // Guarded so an unchanged value does not bump newTaskID.
                if (NavigationViewModel.Instance.mixButtom.bump.speed1 != value)
                {
                    // Truncates to 16 bits: 70000 is stored as 4464 and -1 as 65535.
                    NavigationViewModel.Instance.mixButtom.bump.speed1 = (UInt16)value;
                    this.newTaskID++;               //imply update
                }

            }
        }

        //RGB  ST_RGB_WAVE
        public SolidColorBrush BumpColor
        {
            get
            {
                // Each read creates a new brush from the stored r, g and b bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.bump.r, NavigationViewModel.Instance.mixButtom.bump.g, NavigationViewModel.Instance.mixButtom.bump.b));
            }

            set
            {
                // Writes before OPEN or after CLOSE are dropped, so a closed page cannot alter the
                // shared color.
                if (IsEnabled == true)
                {
                    // Compares R, G and B only; alpha is discarded.
                    if ((NavigationViewModel.Instance.mixButtom.bump.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.bump.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.bump.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.bump.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.bump.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.bump.b = value.Color.B;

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
                return NavigationViewModel.Instance.mixButtom.bump.isCustomRGB;
            }

            set
            {
                // No compare: every write bumps newTaskID, even when the value is unchanged.
                NavigationViewModel.Instance.mixButtom.bump.isCustomRGB = value;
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
            // Every command is allowed; only OPEN and CLOSE are handled below.
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // A non-string parameter throws InvalidCastException.
            string mode = (string)parameter;
            // Case-insensitive; an unknown name throws ArgumentException, and a parsed name other
            // than OPEN or CLOSE changes nothing.
            MB_BumpPageCmd pageCmd = (MB_BumpPageCmd)Enum.Parse(typeof(MB_BumpPageCmd), mode, true);

            switch (pageCmd)
            {
                case MB_BumpPageCmd.OPEN:

                    // PageThreadInit runs only on the first OPEN; the worker is reused later.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();                                             //手动命令工作中


                    // Overwrites the shared MB_Mode, so the page opened last sets it.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BUMP;   //ATTENTION

                    this.newTaskID++;              //触发prop变化序号, 获取属性需要
                    this.IsEnabled = true;         //(监听模式HomeBtn激活; 页面状态OPEN)
                    break;
                case MB_BumpPageCmd.CLOSE:
                    // Counterpart of mre.Set in OPEN; the worker object stays.
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }



        //public class - HID传输工作线程 /override
        public override void PageThread_Proc()
        {
            // When conn_index is -1 the whole write is skipped.
            if (NavigationViewModel.Instance.conn_index != -1)                                  //ST_HID_FAST_ID == ST_HID_ID   check
            {
                // Bytes 0 to 2 are fixed; byte 2 is what tells this page's slot apart from the
                // other mix-button pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0f;
                // Byte 3 is left unset; speed is stored low byte first, so 1000 (0x03E8) gives
                // byte 4 = 0xE8 and byte 5 = 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)BumpSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(BumpSpeed >> 8);
                // Bytes 6 and 7 are skipped; byte 8 carries the custom-color flag.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Bytes 9 to 11 hold R, G and B, each read building a new brush from the stored
                // bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;

                // Advance, then wrap at 512: slot 511 goes back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Edits the breath effect of the M64F mix button and streams its settings to the device.
 * BreathSpeed, BreathColor and IsCustomRGB read and write
 * NavigationViewModel.Instance.mixButtom.breath directly, so they share state with the rest of the
 * program, and each accepted change bumps newTaskID. OPEN starts the page worker once, sets the
 * shared MB_Mode to breath and enables the page; CLOSE resets mre and disables it. PageThread_Proc
 * writes speed, the custom-color flag and RGB into the current slot of the active connection's
 * send ring, then advances the write index.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Interaction logic for MB_BreathView.xaml
    /// </summary>
    public class MB_BreathViewModel : ViewModelBase
    {
        private static MB_BreathViewModel m_instance = null;

        /// <summary>
        /// Created on first read and reused afterwards; assigning null makes the next read create a
        /// new one.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (MB_BreathViewModel.m_instance == null)
                {
                    MB_BreathViewModel.m_instance = new MB_BreathViewModel();
                }
                return MB_BreathViewModel.m_instance;
            }
            set
            {
                MB_BreathViewModel.m_instance = value;
            }
        }



        //频率  1~65535  1000为基准值
        public int BreathSpeed
        {
            get
            {
                // Reads straight from the shared breath settings, so changes made elsewhere appear
                // on the next read.
                return NavigationViewModel.Instance.mixButtom.breath.speed1;
            }

            set
            {
                // Writing the current value again leaves newTaskID unchanged.
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    // Only the low 16 bits survive the cast: 65536 becomes 0 and 70000 becomes
                    // 4464.
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (UInt16)value;

                    this.newTaskID++;               //imply update
                }

            }
        }

        //RGB  ST_RGB_WAVE
        public SolidColorBrush BreathColor
        {
            get
            {
                // A new brush is built on every read from the stored bytes; nothing caches it.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b));
            }

            set
            {
                // Ignored while the page is disabled, so a binding update before OPEN or after
                // CLOSE leaves the shared color alone.
                if (IsEnabled == true)
                {
                    // Alpha is neither compared nor stored; only the three color channels count.
                    if ((NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;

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
                return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB;
            }

            set
            {
                // No compare: every write bumps newTaskID, even with an unchanged value.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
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
            // Throws InvalidCastException when the parameter is not a string.
            string mode = (string)parameter;
            // Case is ignored; a name missing from MB_BreathPageCmd throws ArgumentException, and
            // a parsed name with no case below does nothing.
            MB_BreathPageCmd pageCmd = (MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), mode, true);

            switch (pageCmd)
            {
                case MB_BreathPageCmd.OPEN:

                    // The worker thread is set up only on the first OPEN and reused after that.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();                                             //手动命令工作中

                    // The shared MB_Mode is overwritten, so the mix-button page opened last
                    // decides the mode.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH;   //ATTENTION

                    this.newTaskID++;              //触发prop变化序号, 获取属性需要

                    this.IsEnabled = true;         //(监听模式HomeBtn激活; 页面状态OPEN)
                    break;
                case MB_BreathPageCmd.CLOSE:
                    // Reverses mre.Set from OPEN; the worker object is kept for reuse.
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
                // Bytes 0 to 2 are fixed; byte 2 is the one that differs from the other mix-button
                // pages.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
                // Byte 3 is not written by this page; speed goes little-endian into bytes 4 and 5,
                // so 1000 (0x03E8) gives 0xE8 then 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(BreathSpeed >> 8);
                // Bytes 6 and 7 are skipped; byte 8 holds the custom-color flag.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Bytes 9 to 11 take R, G and B, each read building a new brush from the stored
                // bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                // Advance, then wrap: slot 511 goes back to 0, keeping writeAddr in 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

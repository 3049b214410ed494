/*
 * Edits the cross effect of the M64F mix button and streams its settings to the device.
 * CrossSpeed, CrossColor and IsCustomRGB are thin wrappers over
 * NavigationViewModel.Instance.mixButtom.cross, so edits land directly in shared state and each
 * accepted change bumps newTaskID. OPEN starts the page worker on first use, sets MB_Mode to cross
 * and enables the page; CLOSE resets mre and disables it. PageThread_Proc fills one slot of the
 * active connection's send ring with speed, the custom-color flag and RGB, then advances the
 * ring's write index.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Interaction logic for MB_CrossView.xaml
    /// </summary>
    public class MB_CrossViewModel : ViewModelBase
    {
        private static MB_CrossViewModel m_instance = null;

        /// <summary>
        /// Created on first read and reused afterwards; assigning null means the next read builds a
        /// new instance.
        /// </summary>
        public static MB_CrossViewModel Instance
        {
            get
            {
                if (MB_CrossViewModel.m_instance == null)
                {
                    MB_CrossViewModel.m_instance = new MB_CrossViewModel();
                }
                return MB_CrossViewModel.m_instance;
            }
            set
            {
                MB_CrossViewModel.m_instance = value;
            }
        }



        //频率  1~65535  1000为基准值
        public int CrossSpeed
        {
            get
            {
                // Read live from the shared cross settings, so changes made elsewhere are visible
                // immediately.
                return NavigationViewModel.Instance.mixButtom.cross.speed1;
            }

            set
            {
                // Skipping equal values keeps newTaskID from moving on writes that change nothing.
                if (NavigationViewModel.Instance.mixButtom.cross.speed1 != value)
                {
                    // The cast drops bits above 16: 65536 is stored as 0 and 70000 as 4464.
                    NavigationViewModel.Instance.mixButtom.cross.speed1 = (UInt16)value;
                    this.newTaskID++;               //imply update
                }

            }
        }

        //RGB  ST_RGB_WAVE
        public SolidColorBrush CrossColor
        {
            get
            {
                // A new brush comes back on every read, built from the stored r, g and b bytes.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.cross.r, NavigationViewModel.Instance.mixButtom.cross.g, NavigationViewModel.Instance.mixButtom.cross.b));
            }

            set
            {
                // While the page is disabled the write is ignored, so bindings on a closed page
                // cannot alter the shared color.
                if (IsEnabled == true)
                {
                    // Alpha plays no part; only a difference in R, G or B triggers the store.
                    if ((NavigationViewModel.Instance.mixButtom.cross.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.cross.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.cross.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.cross.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.cross.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.cross.b = value.Color.B;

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
                return NavigationViewModel.Instance.mixButtom.cross.isCustomRGB;
            }

            set
            {
                // No compare here, so even rewriting the same value bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.cross.isCustomRGB = value;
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
            // The parameter must be a string or this cast throws InvalidCastException.
            string mode = (string)parameter;
            // Ignores case; a name outside MB_CrossPageCmd throws ArgumentException, and any
            // parsed name without a case below is a no-op.
            MB_CrossPageCmd pageCmd = (MB_CrossPageCmd)Enum.Parse(typeof(MB_CrossPageCmd), mode, true);

            switch (pageCmd)
            {
                case MB_CrossPageCmd.OPEN:


                    // The worker is created once, on the first OPEN, then reused.
                    if (this.tPage == null)
                    {
                        this.PageThreadInit(30);
                    }
                    this.mre.Set();                                             //手动命令工作中


                    // The last mix-button page opened decides the shared MB_Mode.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.CROSS;   //ATTENTION

                    this.newTaskID++;              //触发prop变化序号, 获取属性需要
                    this.IsEnabled = true;         //(监听模式HomeBtn激活; 页面状态OPEN)
                    break;
                case MB_CrossPageCmd.CLOSE:
                    // Reverses the mre.Set done by OPEN; the worker object is kept.
                    this.mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }


        //public class - HID传输工作线程 /override
        public override void PageThread_Proc()
        {
            // No report is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)                                  //ST_HID_FAST_ID == ST_HID_ID   check
            {
                // Bytes 0 to 2 are fixed; byte 2 differs per mix-button page.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0e;
                // Byte 3 is not written; speed is split low byte first, so 1000 (0x03E8) becomes
                // 0xE8 in byte 4 and 0x03 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)CrossSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(CrossSpeed >> 8);
                // Bytes 6 and 7 are skipped; byte 8 is the custom-color flag.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Bytes 9 to 11 get R, G and B, each read creating a new brush from the stored
                // bytes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = CrossColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = CrossColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = CrossColor.Color.B;

                // Advance, then wrap: writeAddr 511 becomes 0, so it stays within 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

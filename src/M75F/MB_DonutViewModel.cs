/*
 * Backs the donut lighting page. The bound properties do not hold their own state: they read and
 * write the donut settings in NavigationViewModel.Instance.mixButtom.donut, and each effective
 * change increments newTaskID. The OPEN command initializes the page thread once, sets mre,
 * switches NavigationViewModel.Instance.MB_Mode to DONUT and enables color edits; CLOSE resets mre
 * and disables them. PageThread_Proc packs speed, the custom-RGB flag and the color into one row
 * of the active connection's HID send buffer, then advances that buffer's write index around a
 * ring of 512 rows.
 */
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.M75F
{
    public class MB_DonutViewModel : ViewModelBase
    {
        #region 构造函数

        /// <summary>
        /// The Instance getter creates this lazily on first read. Assigning through the setter
        /// replaces it, and assigning null makes the next read build a fresh view model.
        /// </summary>
        private static MB_DonutViewModel _instance;

        /// <summary>单例实例
        /// 
        /// </summary>
        public static MB_DonutViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_DonutViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }

        }

        #endregion

        #region 控件绑定属性

        /// <summary>转圈变化速度
        /// 
        /// </summary>
        public int DonutSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.donut.speed1 != value)
                {
                    // The cast keeps only the low 16 bits of the int, so 70000 is stored as 4464.
                    // newTaskID is incremented only when the stored value actually differed.
                    NavigationViewModel.Instance.mixButtom.donut.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>转圈颜色
        /// 
        /// </summary>
        public SolidColorBrush DonutColor
        {
            get
            {
                // A new brush is built from the stored r, g and b bytes on every read, so its
                // alpha is always 255 and no two reads share a brush object.
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.donut.r, NavigationViewModel.Instance.mixButtom.donut.g, NavigationViewModel.Instance.mixButtom.donut.b));
            }
            set
            {
                // While IsEnabled is false, before OPEN or after CLOSE, incoming colors are
                // dropped and the stored bytes stay as they were. A change in any one channel
                // rewrites all three channels.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.donut.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.donut.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.donut.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.donut.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.donut.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.donut.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>是否自定义RGB
        /// 
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.donut.isCustomRGB;
            }
            set
            {
                // Unlike the speed and color setters, this one stores the value and increments
                // newTaskID on every assignment, even when the value is unchanged.
                NavigationViewModel.Instance.mixButtom.donut.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion

        #region Cmd

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the same OPEN branch of PageCmd_Execute as an explicit OPEN
            // command.
            base.PageCmd.Execute("OPEN");
        }


        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {

            // The parameter must be a string naming an MB_DonutPageCmd member and is matched
            // case-insensitively, so "open" works. An unknown name makes Enum.Parse throw, and so
            // does a null parameter; a non-string parameter fails the cast.
            MB_DonutPageCmd _update = (MB_DonutPageCmd)System.Enum.Parse(typeof(MB_DonutPageCmd), (string)parameter, true);
            switch (_update)
            {
                case MB_DonutPageCmd.OPEN:
                    // tPage is checked so the page thread is initialized only on the first OPEN;
                    // each later OPEN only sets mre again and re-applies the mode.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.DONUT;
                    newTaskID++;
                    // IsEnabled is set last, after MB_Mode and newTaskID, so DonutColor accepts
                    // new colors only once the rest of the opening steps have run.
                    IsEnabled = true;
                    break;
                case MB_DonutPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;

            }
        }
        #endregion

        #region
        /// <summary>CMD通讯线程主体代码
        /// 
        /// </summary>
        public override void PageThread_Proc()
        {

            // When no connection is selected (conn_index is -1), nothing is written and writeAddr
            // stays put.
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                // The row at writeAddr is filled field by field: bytes 0 and 1 are fixed, byte 2
                // holds 19, bytes 4 and 5 hold the speed, byte 8 holds the custom-RGB flag and
                // bytes 9 to 11 hold the color. Bytes 3, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 19;
                // The speed is written low byte first. For example, speed 300 (0x012C) gives byte
                // 4 = 0x2C and byte 5 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.DonutSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.DonutSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.DonutColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.DonutColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.DonutColor.Color.B;
                // The index is advanced only after the whole row is written. Taking it modulo 512
                // then wraps it from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }

}

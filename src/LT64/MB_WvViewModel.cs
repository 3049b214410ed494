/*
 * Edits the WV lighting settings stored in NavigationViewModel.Instance.mixButtom.wv and packs
 * them into rows of the active device's send buffer. The property setters write straight into that
 * shared structure and bump newTaskID when a value changes. OPEN starts the page thread once,
 * signals mre, selects WV as MB_Mode and enables editing, and CLOSE resets mre and disables
 * editing. PageThread_Proc copies speed, the custom flag and the colour into the buffer row at
 * writeAddr, then advances writeAddr.
 */
using System;
using RenraDex.Helpers;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// 混合按键WV视图模型
    /// </summary>
    public class MB_WvViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance. It stays null until Instance is first read.
        /// </summary>
        static MB_WvViewModel instance;

        /// <summary>
        /// 单例化
        /// </summary>
        public static MB_WvViewModel Instance
        {
            // Creates the instance lazily on first read. A value stored through the setter is
            // returned instead, and storing null makes the next read build a fresh one.
            get
            {
                if (instance == null)
                {
                    instance = new MB_WvViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// WV速度
        /// </summary>
        public int WvSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.speed1;
            }
            set
            {
                // Compares before writing, so setting the same speed again leaves newTaskID alone.
                if (NavigationViewModel.Instance.mixButtom.wv.speed1 != value)
                {
                    // The cast keeps only the low 16 bits, so 65536 is stored as 0 and 70000 as
                    // 4464.
                    NavigationViewModel.Instance.mixButtom.wv.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// WV颜色
        /// </summary>
        public System.Windows.Media.SolidColorBrush WvColor
        {
            get
            {
                // Builds a new opaque brush from the stored r, g and b on every read, so no caller
                // holds a brush tied to the stored state.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.wv.r,
                    NavigationViewModel.Instance.mixButtom.wv.g,
                    NavigationViewModel.Instance.mixButtom.wv.b));
            }
            set
            {
                // Writes are dropped while the page is closed (IsEnabled false), so a binding
                // update after CLOSE leaves the stored colour as it was.
                if (IsEnabled)
                {
                    // Only R, G and B are compared and stored. The brush's alpha and opacity are
                    // ignored.
                    if (NavigationViewModel.Instance.mixButtom.wv.r != value.Color.R ||
                        NavigationViewModel.Instance.mixButtom.wv.g != value.Color.G ||
                        NavigationViewModel.Instance.mixButtom.wv.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.wv.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.wv.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.wv.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        /// <summary>
        /// 是否自定义RGB
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.wv.isCustomRGB;
            }
            set
            {
                // Stores the value and bumps newTaskID on every set, even when the value is
                // unchanged, unlike WvSpeed and WvColor.
                NavigationViewModel.Instance.mixButtom.wv.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// 加载成功时执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the view is what opens the page. See the OPEN case in PageCmd_Execute.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 命令（打开页面）能否执行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Returns true for any parameter, including names that PageCmd_Execute cannot parse.
            return true;
        }

        /// <summary>
        /// 命令（打开页面）
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here, so "open" works. A name outside MB_WvPageCmd throws
            // ArgumentException, and a parameter that is not a string throws InvalidCastException.
            switch ((MB_WvPageCmd)Enum.Parse(typeof(MB_WvPageCmd), (string)parameter, true))
            {
                case MB_WvPageCmd.OPEN:
                    {
                        // tPage is null only before the first OPEN, so PageThreadInit runs once
                        // and later OPENs only signal mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // Records WV as the selected mixed-key mode and bumps newTaskID, as the
                        // setters do.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.WV;
                        newTaskID++;

                        IsEnabled = true;
                        break;
                    }
                case MB_WvPageCmd.CLOSE:
                    {
                        // Undoes the OPEN steps by resetting mre and clearing IsEnabled. tPage is
                        // not cleared, so a later OPEN reuses the same thread.
                        mre.Reset();

                        IsEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// 页面线程工作流程
        /// </summary>
        public override void PageThread_Proc()
        {
            // With conn_index at -1 there is no fastConnList entry to index, so nothing is
            // written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills one row, at writeAddr, of the two-dimensional data array. Columns 3, 6 and
                // 7 are not written here and keep whatever that row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 16;
                // Speed goes in little-endian order: low byte in column 4, high byte in column 5.
                // For a speed of 300, column 4 gets 44 and column 5 gets 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)WvSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((UInt16)WvSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each WvColor read builds a new brush from the current r, g and b fields.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = WvColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = WvColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = WvColor.Color.B;

                // Advances, then wraps, so the row index stays in 0..511. Row 511 becomes 512 and
                // then 0, and the next record overwrites row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

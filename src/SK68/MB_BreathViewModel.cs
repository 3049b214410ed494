/*
 * Exposes the breathing-light settings of the mix button for binding. While the page is open,
 * PageThread_Proc packs them into one row of the current connection's send buffer each time it
 * runs. Every property reads and writes NavigationViewModel.Instance.mixButtom.breath directly, so
 * the values are shared and outlive this instance, and changes bump newTaskID. OPEN calls
 * PageThreadInit once, sets mre, switches the mode to BREATH and enables the page; CLOSE resets
 * mre and disables it.
 */
using System;

namespace RenraDex.Keyboard.SK68
{
    public class MB_BreathViewModel : Helpers.ViewModelBase
    {
        private static MB_BreathViewModel _instance;
        /// <summary>
        /// Created on the first get and kept after that. The setter can swap the instance, but the
        /// settings stay in NavigationViewModel.
        /// </summary>
        public static MB_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_BreathViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        // 呼吸速度
        public int BreathSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.breath.speed1 != value)
                {
                    // The int is cast to ushort, so values outside 0–65535 wrap: 70000 is stored
                    // as 4464. The stored value then never equals 70000, so each repeat of that
                    // set bumps newTaskID again.
                    NavigationViewModel.Instance.mixButtom.breath.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        // 呼吸灯颜色
        public System.Windows.Media.SolidColorBrush BreathColor
        {
            // Builds a new brush from the stored r, g and b bytes on every read, so compare
            // colors, not brush references.
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.breath.r, NavigationViewModel.Instance.mixButtom.breath.g, NavigationViewModel.Instance.mixButtom.breath.b)); }
            set
            {
                // Color changes are dropped while the page is disabled. When it is enabled, a null
                // brush throws on value.Color.
                if (IsEnabled)
                {
                    if (NavigationViewModel.Instance.mixButtom.breath.r != value.Color.R
                        || NavigationViewModel.Instance.mixButtom.breath.g != value.Color.G
                        || NavigationViewModel.Instance.mixButtom.breath.b != value.Color.B)
                    {
                        NavigationViewModel.Instance.mixButtom.breath.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.breath.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.breath.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        // 是否自定义颜色
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.breath.isCustomRGB; }
            set
            {
                // Unlike the other setters, this one writes and bumps newTaskID even when the
                // value is unchanged.
                NavigationViewModel.Instance.mixButtom.breath.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_BreathPageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string that names a MB_BreathPageCmd member, matched
            // ignoring case. Any other name makes Enum.Parse throw, and a non-string throws on the
            // cast.
            switch ((MB_BreathPageCmd)Enum.Parse(typeof(MB_BreathPageCmd), (string)parameter, true))
            {
                case MB_BreathPageCmd.OPEN:
                    // 开始线程
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BREATH; //工作模式调整为呼吸
                    newTaskID++;
                    // 始终停真
                    IsEnabled = true;
                    break;
                case MB_BreathPageCmd.CLOSE:
                    mre.Reset();
                    // 使失能
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1, so settings changed with no connection
            // are packed only on a later pass.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                      0] = 0x08; //小键盘模式
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                    2] = 3;
                // Speed goes low byte first: 1500 (0x05DC) puts 0xDC in column 3 and 0x05 in
                // column 4.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                     3] = (byte)BreathSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                     4] = (byte)(BreathSpeed >> 8);
                // Columns 7 to 10 carry the custom-color flag and the stored R, G and B. Each
                // BreathColor read here builds a fresh brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            7] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            8] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            9] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            10] = BreathColor.Color.B;
                // The row counts as written once writeAddr advances. It wraps to 0 after 511, so
                // the 512 rows are reused as a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

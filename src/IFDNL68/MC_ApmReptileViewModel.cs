/*
 * Edits the settings of one keyboard lighting effect and queues them as a report in the send
 * buffer of the connected device. Speed, colour and the custom-colour flag are all stored in
 * NavigationViewModel.Instance.mixCircle.apm_reptile. The properties read and write that shared
 * record directly, and they bump newTaskID when they change it. PageCmd OPEN starts the page
 * thread the first time, sets mre, sets MC_Mode to APM_REPTILE and enables the page. CLOSE resets
 * mre and disables the page. PageThread_Proc packs the effect number 9, the speed, the flag and
 * the RGB bytes into one row of a 512-slot ring buffer.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MC_ApmReptileViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmReptileViewModel _instance;
        /// <summary>
        /// The shared instance is created on the first read. Assigning Instance replaces it for
        /// every later reader.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                return _instance ?? (_instance = new MC_ApmReptileViewModel());
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// The value is stored as a UInt16, so in the default unchecked context 70000 would be kept
        /// as 4464. newTaskID moves only when the value differs.
        /// </summary>
        public int ApmReptileSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (UInt16)value;
                    newTaskID++;  //代表任务更新
                }
            }
        }
        /// <summary>
        /// Every read builds a new brush from the stored r, g and b with Color.FromRgb, which gives
        /// alpha 255. The setter compares only the three channels, so a half-transparent brush
        /// comes back opaque, and a null brush throws at value.Color.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b)); ;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;  //代表任务更新
                }
            }
        }
        /// <summary>
        /// Unlike the other setters, this one bumps newTaskID on every assignment, even when the
        /// same byte is written again.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;  //代表任务更新
            }
        }

        /// <summary>
        /// Runs the command named by string-table entry 16800, which must parse as an
        /// MC_ApmReptilePageCmd member.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter fails the cast, and an unknown name
            // makes Enum.Parse throw.
            MC_ApmReptilePageCmd pageCmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN. Later OPENs only set
                        // mre again.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;  //设置GB当前模式为灯效9组合.
                        newTaskID++;  //代表任务更新.
                        IsEnabled = true;
                    }
                    break;
                case MC_ApmReptilePageCmd.CLOSE:
                    {
                        mre.Reset();  //置零环境事件
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // The report is skipped while conn_index is -1, because that cannot index
            // fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0xb;//配置灯光
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;//灯效1-0保留
                // Speed is split little-endian over bytes 4 and 5: a speed of 300 gives 44 and 1.
                // Byte 3 holds effect number 9, and bytes 2, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                // Byte 8 takes the custom-colour flag as stored. Bytes 9 to 11 take red, green and
                // blue, and each of those reads builds its own brush from the shared record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;
                (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr)++;  //全局指针后移
                // The write position goes back to 0 after slot 511, so the next report reuses that
                // slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;  //环形缓冲区
            }
        }
    }
}

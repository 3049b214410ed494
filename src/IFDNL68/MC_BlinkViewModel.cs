/*
 * Edits the settings of one keyboard lighting effect and queues them as a report in the send
 * buffer of the connected device. Speed, colour and the custom-colour flag are stored in
 * NavigationViewModel.Instance.mixCircle.blink. The properties act on that shared record and bump
 * newTaskID when they change it. PageCmd OPEN starts the page thread the first time, sets mre,
 * sets MC_Mode to BLINK and enables the page. CLOSE resets mre and disables the page.
 * PageThread_Proc packs effect number 8, the speed, the flag and the RGB bytes into one row of a
 * 512-slot ring buffer.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MC_BlinkViewModel : Helpers.ViewModelBase
    {
        private static MC_BlinkViewModel _instance;
        /// <summary>
        /// The shared instance is created on the first read. Assigning Instance replaces it for
        /// every later reader.
        /// </summary>
        public static MC_BlinkViewModel Instance
        {
            get
            {
                return _instance ?? (_instance = new MC_BlinkViewModel());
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
        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID++;  //代表任务更新
                }
            }
        }
        /// <summary>
        /// Each read builds a new brush with Color.FromRgb, which sets alpha to 255. The setter
        /// compares only red, green and blue, so any alpha that is passed in is dropped, and a null
        /// brush throws at value.Color.
        /// </summary>
        public SolidColorBrush BlinkColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b)); ;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.blink.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.blink.b = value.Color.B;
                    newTaskID++;  //代表任务更新
                }
            }
        }
        /// <summary>
        /// This setter bumps newTaskID on every assignment, even if the stored byte does not
        /// change.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value;
                newTaskID++;  //代表任务更新
            }
        }

        /// <summary>
        /// Runs the command named by string-table entry 16800, which has to parse as an
        /// MC_BlinkPageCmd member.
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
            MC_BlinkPageCmd pageCmd = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MC_BlinkPageCmd.OPEN:
                    {
                        // The page thread is created only on the first OPEN. Later OPENs only set
                        // mre again.
                        if (tPage == null)
                            PageThreadInit(30);
                        mre.Set();
                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;  //设置GB当前模式为灯效8组合.
                        newTaskID++;  //代表任务更新.
                        IsEnabled = true;
                    }
                    break;
                case MC_BlinkPageCmd.CLOSE:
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
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;//灯效1-0保留
                // Speed goes out little-endian in bytes 4 and 5: a speed of 300 gives 44 and 1.
                // Byte 3 holds effect number 8, and bytes 2, 6 and 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
                // Byte 8 is the custom-colour flag as stored. Bytes 9 to 11 are red, green and
                // blue, each read through a new brush built from the shared record.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;

                (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr)++;  //全局指针后移
                // The write position wraps from 511 back to 0, and the next report reuses that
                // slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;  //环形缓冲区
            }
        }
    }
}

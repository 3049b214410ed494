/*
 * View model for the lighting settings page. Its BaoHe R, G and B properties read and write the
 * light configuration held by NavigationViewModel, and its page commands set NavigationViewModel's
 * light mode. Loading the page opens it, which starts a page thread once and signals it. Each
 * PageThread_Proc pass queues a five-byte colour record into the connected device's send ring
 * buffer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.SK75
{
    public class SettingViewModel : ViewModelBase
    {
        private static SettingViewModel _Instance;
        public SettingViewModel() { }
        /// <summary>
        /// The instance is created on the first get, and the setter can replace it, so views and
        /// other view models share one object.
        /// </summary>
        public static SettingViewModel Instance
        {
            get
            {
                if (_Instance == null) _Instance = new SettingViewModel();
                return _Instance;
            }
            set => _Instance = value;
        }

        private bool enableNvgPermition = true;
        /// <summary>
        /// Starts true. The setter raises the change notification even when the value is unchanged,
        /// unlike the colour setters below.
        /// </summary>
        public bool IsNaviEnabled
        {
            get => enableNvgPermition;
            // 不去考虑各种情况了
            set
            {
                enableNvgPermition = value;
                RaisePropertyChanged("IsNaviEnabled");
            }
        }

        /// <summary>
        /// The value is stored in NavigationViewModel.Instance.lightCfg, not here. A write that
        /// equals the current value raises no notification and leaves newTaskID unchanged.
        /// </summary>
        public byte BaoHe_R
        {
            get { return NavigationViewModel.Instance.lightCfg.baohe_r; }
            set { if (NavigationViewModel.Instance.lightCfg.baohe_r != value) { NavigationViewModel.Instance.lightCfg.baohe_r = value; RaisePropertyChanged("BaoHe_R"); newTaskID++; } }
        }

        public byte BaoHe_G { get { return NavigationViewModel.Instance.lightCfg.baohe_g; } set { if (NavigationViewModel.Instance.lightCfg.baohe_g != value) { NavigationViewModel.Instance.lightCfg.baohe_g = value; RaisePropertyChanged("BaoHe_G"); newTaskID++; } } }

        public byte BaoHe_B { get { return NavigationViewModel.Instance.lightCfg.baohe_b; } set { if (NavigationViewModel.Instance.lightCfg.baohe_b != value) { NavigationViewModel.Instance.lightCfg.baohe_b = value; RaisePropertyChanged("BaoHe_B"); newTaskID++; } } }
        // 加载
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through the same OPEN path as an explicit page command.
            PageCmd.Execute("OPEN");
        }

        // 卸载
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Drops the current sub-page reference when the page unloads.
            if (CurPage != null)
            {
                CurPage = null;
            }
        }

        // 页面事件
        public override bool PageCmd_CanExecute(object parameter) { return true; }

        // 页面事件
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" and "OPEN" both match. A string that names no
            // SettingPageCmd makes Enum.Parse throw, and a non-string parameter fails the cast.
            switch ((SettingPageCmd)Enum.Parse(typeof(SettingPageCmd), (string)parameter, true))
            {
                case SettingPageCmd.OPEN:
                    IsEnabled = true;
                    // The page thread is created only while tPage is null, so a repeated OPEN
                    // reuses the existing thread and only sets mre again.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    break;
                case SettingPageCmd.DC:
                    // DC, DC_PLUS and PWM map to light modes 1, 2 and 3 on NavigationViewModel.
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case SettingPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case SettingPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;
                case SettingPageCmd.CLOSE:
                default:
                    break;
            }
        }
        /// <summary>
        /// Runs on the page thread. Each pass queues one record whether or not a colour changed.
        /// </summary>
        public override void PageThread_Proc()    // 页面线程运行内容
        {
            // A conn_index of -1 means no connected device, and nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the row at writeAddr in the device's send buffer: bytes 0 and 1 take fixed
                // values, and bytes 2 to 4 take the R, G and B values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 18;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = BaoHe_R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = BaoHe_G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = BaoHe_B;
                // writeAddr advances and wraps at 512, so the buffer works as a 512-row ring; for
                // example, 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Holds the settings page's state and commands for a keyboard, and queues that page's light colour
 * for the connected device. The R, G and B values have no storage of their own and live in
 * NavigationViewModel.Instance.lightCfg. The three light-mode commands also write to that shared
 * model. Loading the view runs "OPEN", which enables the page and starts its worker through the
 * base class. PageThread_Proc then writes the current colour into the selected connection's send
 * buffer.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.M75F
{
    public class SettingViewModel : ViewModelBase
    {
        #region 实例化与访问器
        // Using a static property allows you to only instantiate
        // when the property is actually accessed rather than when
        // the class is used.
        static SettingViewModel instance;
        /// <summary>
        /// Creates the shared instance on first read. The setter can replace it, and a later read
        /// after setting null creates a fresh one.
        /// </summary>
        public static SettingViewModel Instance
        {
            get
            {
                if (instance == null) instance = new SettingViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        #region 属性

        /// <summary>
        /// Starts true. The setter raises a change notification on every assignment, even one that
        /// repeats the current value.
        /// </summary>
        private bool _isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return _isNaviEnabled; }
            set
            {
                _isNaviEnabled = value;
                OnPropertyChanged(nameof(IsNaviEnabled));
            }
        }

        /// <summary>
        /// Reads and writes the red byte in NavigationViewModel.Instance.lightCfg, so both models
        /// see one value. Assigning an equal value does nothing. A new value raises notification
        /// and increments newTaskID. BaoHe_G and BaoHe_B behave the same way.
        /// </summary>
        public byte BaoHe_R
        {
            get { return NavigationViewModel.Instance.lightCfg.baohe_r; }
            set
            {
                if (NavigationViewModel.Instance.lightCfg.baohe_r != value)
                {
                    NavigationViewModel.Instance.lightCfg.baohe_r = value;
                    OnPropertyChanged(nameof(BaoHe_R));
                    newTaskID++;
                }
            }
        }

        public byte BaoHe_G
        {
            get { return NavigationViewModel.Instance.lightCfg.baohe_g; }
            set 
            {
                if (NavigationViewModel.Instance.lightCfg.baohe_g != value)
                {
                    NavigationViewModel.Instance.lightCfg.baohe_g = value;
                    OnPropertyChanged(nameof(BaoHe_G));
                    newTaskID++;
                }
            }
        }

        public byte BaoHe_B
        {
            get { return NavigationViewModel.Instance.lightCfg.baohe_b; }
            set
            {
                if (NavigationViewModel.Instance.lightCfg.baohe_b != value)
                {
                    NavigationViewModel.Instance.lightCfg.baohe_b = value;
                    OnPropertyChanged(nameof(BaoHe_B));
                    newTaskID++;
                }
            }
        }
        #endregion

        #region 命令方法
        public SettingViewModel()
        {
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading reuses the "OPEN" command path rather than repeating its steps.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clears the page reference when the view unloads.
            if (CurPage != null)
            {
                CurPage = null;
            }
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string and is matched ignoring case, so "dc_plus" selects
            // DC_PLUS. A name not in SettingPageCmd makes Enum.Parse throw.
            switch ((SettingPageCmd)Enum.Parse(typeof(SettingPageCmd), (string)parameter, true))
            {
                case SettingPageCmd.OPEN:
                    IsEnabled = true;
                    // The page thread is set up only while tPage is null, so a later OPEN just
                    // calls mre.Set again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    break;
                case SettingPageCmd.DC:
                    // DC, DC_PLUS and PWM set LightMode to 1, 2 and 3 on the shared
                    // NavigationViewModel.
                    NavigationViewModel.Instance.LightMode = 1;
                    break;
                case SettingPageCmd.DC_PLUS:
                    NavigationViewModel.Instance.LightMode = 2;
                    break;
                case SettingPageCmd.PWM:
                    NavigationViewModel.Instance.LightMode = 3;
                    break;
                case SettingPageCmd.CLOSE:
                // CLOSE and Unfocus are accepted but change nothing.
                case SettingPageCmd.Unfocus:
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the write, so nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills one five-byte row at writeAddr in the selected device's sendBuf: 0x08 and
                // 0x12 first, then the current R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,1] = 0x12;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,2] = this.BaoHe_R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,3] = this.BaoHe_G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,4] = this.BaoHe_B;
                // Advances the write position and wraps it at 512, so 511 becomes 512 and then 0,
                // and rows are reused in a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}

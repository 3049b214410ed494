/*
 * Keeps the always-on effect's colour and custom-colour flag in
 * NavigationViewModel.Instance.mixCircle.normally rather than in fields of its own. When the
 * colour changes, the setter bumps newTaskID and raises a change notification for NormallyColor.
 * OPEN switches MC_Mode to NORMALLY, sets mre and starts the page thread only when tPage is null,
 * while CLOSE resets mre and clears IsEnabled. PageThread_Proc writes one packet into the current
 * connection's sendBuf slot and moves writeAddr on, wrapping at 512.
 */
namespace RenraDex.Keyboard.U98
{
    using RenraDex.Helpers;
    using System;
    using System.Windows.Media;

    /// <summary>
    ///持续常亮效果
    /// </summary>
    public class MC_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled in on the first Instance read. The public setter can swap it for another instance
        /// or for null.
        /// </summary>
        private static MC_NormallyViewModel _instance;
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_NormallyViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }


        /// <summary>
        /// Each read builds a new brush from the stored r, g, b bytes; this effect has no speed
        /// setting.
        /// </summary>
        /// <summary>Tells the page the stored colour changed, so its swatch is redrawn.</summary>
        void win_kb_rgb_ForRefresh_Lighting(string source) => OnPropertyChanged(nameof(NormallyColor));

        /// <summary>
        /// FromRgb always gives alpha 255, so the alpha of an assigned brush is never kept.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
            }
            set
            {
                // A null brush throws here. A brush with the same R, G and B but a different alpha
                // is treated as unchanged and raises nothing.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // The notification is raised only after the bytes have been stored, so a
                    // rebinding read returns the new colour.
                    win_kb_rgb_ForRefresh_Lighting("MC_Normally.g60a");
                }
            }
        }

        /// <summary>
        /// This setter bumps newTaskID on every assignment and raises no change notification.
        /// </summary>
        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            }
            set
            {
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;
                newTaskID++;
            }
        }
        /// <summary>
        /// PageCmd_Execute parses the text of StringTable entry 16800 as an MC_NormallyPageCmd
        /// name, ignoring case. Any other text makes Enum.Parse throw.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(Object parameter)
        {
            MC_NormallyPageCmd cmd = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);//将string转换为枚举
            switch (cmd)
            {
                case MC_NormallyPageCmd.OPEN:
                    // Once tPage is non-null, later OPEN commands do not call PageThreadInit(30)
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Every OPEN sets MC_Mode and bumps newTaskID, even when NORMALLY is already
                    // the mode.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    // CLOSE keeps MC_Mode and the stored colour and flag.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // With conn_index at -1, no slot is filled and writeAddr does not advance.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//COMMAND
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;//数据长度
                // Byte 3 is 7 here. Bytes 4 and 5 are not written, since this effect has no speed,
                // and neither is byte 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                // Byte 8 takes the flag and bytes 9 to 11 take R, G and B from three separately
                // built brushes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // After slot 511 the modulo brings writeAddr back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

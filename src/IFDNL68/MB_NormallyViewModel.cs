/*
 * Lets the steady-colour lighting page read and write the steady-colour settings kept in
 * NavigationViewModel.Instance.mixButtom.normally, and packs them into the connected device's send
 * buffer. The property setters write straight into that shared state and increment newTaskID; the
 * view model keeps only its singleton instance. PageCmd_Execute handles OPEN and CLOSE: it calls
 * PageThreadInit once and then calls Set or Reset on mre, and on OPEN it selects the NORMALLY
 * mode. PageThread_Proc copies mode, custom flag and colour into one row of a 512-row ring buffer.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;
using v = RenraDex.Resources.Languages.To_LanguageResources;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Raises the change notification for the named property; the NormallyColor setter calls it
        /// after storing the new channels, so a reader then gets the new colour.
        /// </summary>
        public void LoadedFn(string name) => OnPropertyChanged(name);
        private static MB_NormallyViewModel instance;
        /// <summary>
        /// Built on first read if none exists; the setter replaces the shared instance, and setting
        /// null makes the next read build a fresh one.
        /// </summary>
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MB_NormallyViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        #region 数据属性以及其更新调用

        /// <summary>
        /// 信号灯常亮的颜色
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                // Every read builds a new brush from the three stored bytes; Color.FromRgb makes
                // it fully opaque, so no alpha is ever kept.
                return new SolidColorBrush(Color.FromRgb(
                    NavigationViewModel.Instance.mixButtom.normally.r,
                    NavigationViewModel.Instance.mixButtom.normally.g,
                    NavigationViewModel.Instance.mixButtom.normally.b
                    ));
            }
            set
            {
                // Only R, G and B are compared: a brush with the same channels but a different
                // alpha changes nothing, increments nothing and raises no notification.
                if (NavigationViewModel.Instance.mixButtom.normally.r == value.Color.R &&
                    NavigationViewModel.Instance.mixButtom.normally.g == value.Color.G &&
                    NavigationViewModel.Instance.mixButtom.normally.b == value.Color.B)
                {

                }
                else
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    LoadedFn(nameof(NormallyColor));
                }
            }
        }
        /// <summary>
        /// 是否自定义颜色
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB; }
            // This setter has no equality check and no change notification, so every assignment,
            // even of the current value, increments newTaskID.
            set { NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value; newTaskID++; }
        }
        #endregion

        #region
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(v.Message_PageInit);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_NormallyPageCmd member, matched without
            // regard to case; Enum.Parse throws ArgumentException for an unknown name, and the
            // cast throws for a non-string parameter.
            MB_NormallyPageCmd cmd = (MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_NormallyPageCmd.OPEN:
                    {
                        // Only the first OPEN calls PageThreadInit; once tPage is non-null, later
                        // OPENs skip it and only call mre.Set.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // Opening the page switches the shared mode to NORMALLY, which
                        // PageThread_Proc sends as byte 2.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                        newTaskID++;
                        IsEnabled = true;
                    }
                    break;
                case MB_NormallyPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With conn_index at -1 nothing is written and writeAddr does not advance.
            var dev = NavigationViewModel.Instance.conn_index;
            if (dev != -1)
            {
                // Fills the row at writeAddr: bytes 0 and 1 get the constants 8 and 5, byte 2 the
                // mode, byte 7 the custom flag and bytes 8 to 10 the colour; bytes 3 to 6 of that
                // row keep whatever they held.
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 1] = 5;

                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // Each NormallyColor read builds its own brush, so R, G and B come from three
                // separate reads of the shared bytes.
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;

                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr++;
                // Wraps the row index over 512 rows: at 511 the increment gives 512 and the modulo
                // turns it back to 0, so the buffer is reused as a ring.
                NavigationViewModel.Instance.fastConnList[dev].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion
    }
}

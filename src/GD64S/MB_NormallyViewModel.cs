/*
 * Binds the GD64S normally lighting page to NavigationViewModel.Instance.mixButtom.normally and
 * queues those settings for the connected device. The properties read and write that shared record
 * directly rather than keeping their own copy. OPEN, sent directly or through LoadedCmd, creates
 * the page thread on first use, sets mre, selects the NORMALLY mode and enables the page. CLOSE
 * resets mre and disables the page. PageThread_Proc fills one row of the device's send ring from
 * the shared values.
 */
using RenraDex.Helpers;
using RenraDex.View;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.GD64S
{
    public class MB_NormallyViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read of Instance. Assigning null makes the next read build a
        /// fresh instance.
        /// </summary>
        private static MB_NormallyViewModel _Instance;
        public static MB_NormallyViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_NormallyViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// Each read builds a new opaque brush from the shared r, g and b bytes, so any alpha on an
        /// assigned brush is dropped. The setter acts only if at least one channel differs. It then
        /// copies all three channels, increments newTaskID and shows a message box. Assigning the
        /// same color again does nothing, not even the message.
        /// </summary>
        public SolidColorBrush NormallyColor
        {
            get
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r, NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R ||
                    NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G ||
                    NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;
                    newTaskID++;
                    WindowViewModel.Instance.MessageBoxCmd.Execute("设置保存成功!\n请您对键盘重新插拔，见证奇迹发生。");
                }
            }
        }

        /// <summary>
        /// Unlike the color setter, this increments newTaskID on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        /// <summary>
        /// Loading the view is routed through PageCmd, so it behaves like an explicit OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MB_NormallyPageCmd member, matched
            // case-insensitively. Any other name makes Enum.Parse throw, and a non-string
            // parameter fails the cast.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // tPage is null only until the first OPEN. Later OPENs just set mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // MB_Mode lives on the shared NavigationViewModel, so the page opened last
                    // decides its value.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_NormallyPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Offsets 0 and 1 always get the fixed bytes 0x08 and 5. Offset 2 here takes
                // MB_Mode cast to byte, whereas the other pages in this folder copy
                // mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(NavigationViewModel.Instance.MB_Mode);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = IsCustomRGB;
                // NormallyColor is read three times, building a new brush each time. Its R, G and
                // B go to offsets 8, 9 and 10. Columns not listed here keep whatever the row held
                // before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.B;
                // Incrementing and then wrapping makes data a ring of 512 rows: from 511 the
                // address becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

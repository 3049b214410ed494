/*
 * Holds the keyboard's "normally" lighting settings for the view: a custom-RGB flag and an RGB
 * color. Both live in NavigationViewModel.Instance.mixButtom.normally, not in this class. Setters
 * update that shared state and bump newTaskID. OPEN selects the NORMALLY mode and sets mre, and
 * CLOSE resets mre. PageThread_Proc packs the mode, flag and color into the next slot of the
 * current connection's send buffer, then moves the write index on.
 */
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class MB_NormallyViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing store for the shared instance that Instance creates lazily.
        /// </summary>
        private static MB_NormallyViewModel _Instance;
        /// <summary>
        /// The first read creates an instance when none is stored, with no locking. The setter
        /// replaces it, and assigning null makes the next read build a new one.
        /// </summary>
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

            set
            {
                _Instance = value;
            }
        }

        public System.Windows.Media.SolidColorBrush NormallyColor
        {
            get
            {
                // Builds a new brush on every read from the three stored channels. Color.FromRgb
                // fixes alpha at 255, so an alpha passed to the setter is not kept.
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.normally.r,
                    NavigationViewModel.Instance.mixButtom.normally.g, NavigationViewModel.Instance.mixButtom.normally.b));
            }
            set
            {
                // Only a change in at least one of R, G or B stores the color, bumps newTaskID and
                // raises the change notice. Setting the same color again does nothing.
                if (NavigationViewModel.Instance.mixButtom.normally.r != value.Color.R
                    || NavigationViewModel.Instance.mixButtom.normally.g != value.Color.G
                    || NavigationViewModel.Instance.mixButtom.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixButtom.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.normally.b = value.Color.B;

                    newTaskID++;
                    OnPropertyChanged("NormallyColor");
                }
            }
        }

        public byte IsCustomRGB
        { 
            get
            {
                return NavigationViewModel.Instance.mixButtom.normally.isCustomRGB;
            }
            set
            {
                // Unlike the color setter, this one stores the value and bumps newTaskID even when
                // the value is unchanged, and it raises no change notice.
                NavigationViewModel.Instance.mixButtom.normally.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load runs the same path as an explicit OPEN command.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed case-insensitively, so "open" and "OPEN" both match.
            // A name outside MB_NormallyPageCmd makes Enum.Parse throw, and a non-string parameter
            // fails the cast.
            switch ((MB_NormallyPageCmd)Enum.Parse(typeof(MB_NormallyPageCmd), (string)parameter, true))
            {
                case MB_NormallyPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is still null. A later OPEN skips it
                    // and only sets mre, the mode and the flags again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // Records NORMALLY as the shared mode, which PageThread_Proc writes into byte
                    // 2 of each slot.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MB_NormallyPageCmd.CLOSE:
                    // CLOSE resets mre and disables the page, but leaves MB_Mode and the stored
                    // color and flag as they are.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is written and writeAddr does not move.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;    //操作类型

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;    //操作类型
                // Byte 2 takes MB_Mode cut to a byte. Bytes 3 to 6 of this slot are not written
                // here and keep whatever they held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)NavigationViewModel.Instance.MB_Mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = this.IsCustomRGB;
                // Each channel read builds a fresh brush from mixButtom.normally, so bytes 8 to 10
                // carry the stored R, G and B.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.NormallyColor.Color.B;
                // Advances to the next row and wraps at 512. A writeAddr of 511 becomes 512 and
                // then 0, so the rows are reused as a ring of 512 slots.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

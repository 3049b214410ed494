/*
 * Lets the user edit the moba lighting effect's settings and queues them for the connected device.
 * The speed, colour and custom-RGB properties keep no state of their own: they read and write
 * NavigationViewModel.Instance.mixButtom.moba, and every accepted change increments newTaskID.
 * PageCmd_Execute opens and closes the page. OPEN starts the page thread once and signals mre, and
 * CLOSE resets mre and disables colour edits. PageThread_Proc packs the current values into the
 * next row of the connected device's sendBuf and moves its write index round a 512-row ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_MobaViewModel : ViewModelBase
    {
        private static MB_MobaViewModel _Instance;
        /// <summary>
        /// The instance is created lazily on first get. The setter replaces the shared instance,
        /// and setting null makes the next get build a fresh one.
        /// </summary>
        public static MB_MobaViewModel Instance
        {
            get { return _Instance ?? (_Instance = new MB_MobaViewModel()); }
            set { _Instance = value; }
        }


        public int MobaSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.moba.speed1; }
            set
            {
                // The int is compared before the cast to UInt16. A value outside 0..65535 can
                // never equal the stored field, so setting it again always counts as a change.
                if (NavigationViewModel.Instance.mixButtom.moba.speed1!=value)
                {
                    NavigationViewModel.Instance.mixButtom.moba.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush MobaColor
        {
            // A new brush is built on every read, and it is always opaque because FromRgb sets
            // alpha to 255. PageThread_Proc reads this property three times per row.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.moba.r, NavigationViewModel.Instance.mixButtom.moba.g, NavigationViewModel.Instance.mixButtom.moba.b)); }
            set
            {
                // Colour edits are ignored until OPEN sets IsEnabled and after CLOSE clears it.
                // Only R, G and B are compared, so changing alpha alone does nothing.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.moba.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.moba.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.moba.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.moba.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.moba.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.moba.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }



        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.moba.isCustomRGB; }
            // Unlike the speed and colour setters, this one counts as a change even when the value
            // is the same.
            set { NavigationViewModel.Instance.mixButtom.moba.isCustomRGB = value; newTaskID++; }
        }


        /// <summary>
        /// Runs the page command with a string-table entry, so that entry must parse as an
        /// MB_MobaPageCmd name.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. A non-string parameter throws InvalidCastException, and a
            // name not in the enum makes Enum.Parse throw ArgumentException.
            switch ((MB_MobaPageCmd)Enum.Parse(typeof(MB_MobaPageCmd), (string)parameter, true))
            {
                case MB_MobaPageCmd.OPEN:
                    // The page thread is created only once. Later OPENs reuse it and just signal
                    // mre again.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.MOBA;
                    newTaskID++;
                    // IsEnabled is set last, so colour edits are accepted only after the mode and
                    // newTaskID have been updated.
                    IsEnabled = true;
                    break;
                case MB_MobaPageCmd.CLOSE:
                    // CLOSE leaves MB_Mode and the stored moba settings as they are.
                    mre.Reset();
                    IsEnabled = false;
                    break;

            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written, and writeAddr does not move, while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0, 1 and 2 carry the constants 8, 5 and 21. This method does not write
                // bytes 3, 6 and 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 21;
                // Speed goes low byte first, so 300 gives 44 in byte 4 and 1 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)MobaSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(MobaSpeed >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MobaColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = MobaColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = MobaColor.Color.B;
                // The index advances only after the whole row is filled. The modulo then wraps it,
                // so 511 becomes 0 and rows are reused.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Holds the speed, custom-colour flag and colour of one lighting effect in the shared
 * NavigationViewModel.Instance.mixButtom.moba fields, and while the page is open writes them as
 * records into the selected connection's send buffer. Getters read those shared fields, and
 * setters write them and increment newTaskID. Opening the page through PageCmd starts the page
 * thread once, sets MB_Mode to MOBA and allows colour edits; CLOSE resets mre and blocks colour
 * edits again. PageThread_Proc packs the settings into the buffer row at writeAddr and then
 * advances writeAddr.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_MobaViewModel : ViewModelBase
    {
        #region 私有字段
        #endregion
        #region 公共字段
        #endregion
        #region 属性
        /// <summary>
        /// The getter creates the shared instance on first read. The setter can swap it, and later
        /// reads then return the swapped-in object.
        /// </summary>
        static MB_MobaViewModel instance;
        public static MB_MobaViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_MobaViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// The speed is stored in a ushort, so the int is cut to 16 bits when stored: 70000 is kept
        /// as 4464. The change test compares that stored ushort with the raw int, so setting 70000
        /// a second time still counts as a change and increments newTaskID again.
        /// </summary>
        public int MobaSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.moba.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.moba.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.moba.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush MobaColor
        {
            // Each read builds a new brush from the stored bytes, so PageThread_Proc creates three
            // brushes for every record.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.moba.r, NavigationViewModel.Instance.mixButtom.moba.g, NavigationViewModel.Instance.mixButtom.moba.b)); }
            set
            {
                // While IsEnabled is false, a new colour is dropped rather than stored.
                if (IsEnabled)
                {
                    // Only the R, G and B channels are compared and kept, and the brush's alpha is
                    // ignored. Setting the same colour again leaves newTaskID unchanged.
                    if ((NavigationViewModel.Instance.mixButtom.moba.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixButtom.moba.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixButtom.moba.b != value.Color.B))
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
            // Unlike speed and colour, this setter increments newTaskID even when the value is the
            // same.
            set
            {
                NavigationViewModel.Instance.mixButtom.moba.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion
        #region 方法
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
            // Enum.Parse matches the name without regard to case. An unknown name throws
            // ArgumentException, a null string throws ArgumentNullException, and a parameter that
            // is not a string fails the cast with InvalidCastException.
            MB_MobaPageCmd command = (MB_MobaPageCmd)Enum.Parse(typeof(MB_MobaPageCmd), (string)parameter, true);
            switch (command)
            {
                case MB_MobaPageCmd.OPEN:
                    {
                        // Only the first OPEN creates the page thread. CLOSE keeps tPage, so a
                        // later OPEN only sets mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // MB_Mode is a single shared value, so opening this page overwrites the
                        // mode left by any other effect page.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.MOBA;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_MobaPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        public override void PageThread_Proc()
        {
            // While conn_index is -1, nothing is written and writeAddr stays where it is.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each call fills the row at writeAddr: bytes 0 to 2 are fixed values, 4 and 5
                // hold the speed, 8 the custom-colour flag and 9 to 11 the colour. Bytes 3, 6 and
                // 7 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x15;

                // The speed is split low byte first: 300 (0x012C) puts 0x2C in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)MobaSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(MobaSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MobaColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = MobaColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = MobaColor.Color.B;

                // writeAddr advances only after the whole row is filled, and the modulo wraps it
                // over 512 rows: 511 becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
        public MB_MobaViewModel()
        {
        }
    }
}

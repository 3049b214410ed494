/*
 * Holds the speed, direction, custom-colour flag and colour of one lighting effect in
 * NavigationViewModel.Instance.mixButtom.roll, and while the page is open packs them into records
 * in the selected connection's send buffer. Every setter writes the shared field and increments
 * newTaskID; speed and colour do so only on a real change, while direction and flag do so on any
 * assignment. Loading the page runs the OPEN page command, which starts the page thread once, sets
 * MB_Mode to ROLL and allows colour edits; CLOSE resets mre and blocks colour edits.
 * PageThread_Proc writes one row at writeAddr per call and then advances writeAddr.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.MC65
{
    public class MB_RollViewModel : ViewModelBase
    {
        #region 私有字段
        #endregion
        #region 公共字段
        #endregion
        #region 属性
        /// <summary>
        /// The getter creates the instance on first read, and assigning the property swaps in
        /// another object for all later reads.
        /// </summary>
        static MB_RollViewModel instance;
        public static MB_RollViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_RollViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// The speed is stored as a ushort, so values are cut to 16 bits: 70000 is kept as 4464.
        /// The change test compares the stored ushort with the raw int, so assigning 70000 again
        /// still increments newTaskID.
        /// </summary>
        public int RollSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixButtom.roll.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.roll.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// The direction byte is stored and newTaskID incremented on every assignment, even an
        /// unchanged one.
        /// </summary>
        public Byte Dir
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.dir; }
            set
            {
                NavigationViewModel.Instance.mixButtom.roll.dir = value;
                newTaskID++;
            }
        }
        public Byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.roll.isCustomRGB; }
            // As with Dir, this setter increments newTaskID whether or not the value changed.
            set
            {
                NavigationViewModel.Instance.mixButtom.roll.isCustomRGB = value;
                newTaskID++;
            }
        }
        public SolidColorBrush RollColor
        {
            // Each read returns a new brush built from the stored r, g and b bytes.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.roll.r, NavigationViewModel.Instance.mixButtom.roll.g, NavigationViewModel.Instance.mixButtom.roll.b)); }
            set
            {
                // Colour changes take effect only while IsEnabled is true, which OPEN sets and
                // CLOSE clears.
                if (IsEnabled)
                {
                    // Only the RGB channels are compared and kept, and the brush's alpha is
                    // ignored. Setting the same colour again leaves newTaskID unchanged.
                    if ((NavigationViewModel.Instance.mixButtom.roll.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixButtom.roll.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixButtom.roll.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.roll.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.roll.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.roll.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }
        #endregion
        #region 方法
        public override void LoadedCmd_Execute(object parameter)
        {
            // The description string of OpenCloseCommand.OPEN has to name an MB_RollPageCmd
            // member, since PageCmd_Execute parses it by name.
            PageCmd.Execute(OpenCloseCommand.OPEN.GetDescriptionString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Names are matched without regard to case. An unknown name throws ArgumentException,
            // null throws ArgumentNullException, and a non-string parameter throws
            // InvalidCastException.
            MB_RollPageCmd command = (MB_RollPageCmd)Enum.Parse(typeof(MB_RollPageCmd), (string)parameter, true);
            switch (command)
            {
                case MB_RollPageCmd.OPEN:
                    {
                        // The page thread is created on the first OPEN only. CLOSE does not clear
                        // tPage, so a later OPEN only sets mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();
                        // MB_Mode is one shared value, so opening this page replaces the mode any
                        // other effect page left there.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ROLL;
                        newTaskID++;
                        IsEnabled = true;
                        break;
                    }
                case MB_RollPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                        break;
                    }
            }
        }
        public override void PageThread_Proc()
        {
            // While conn_index is -1, the method writes nothing and writeAddr stays unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Row layout: bytes 0 and 1 are fixed, 2 the mode, 3 the direction, 4 and 5 the
                // speed, 8 the custom-colour flag and 9 to 11 the colour. Bytes 6 and 7 are not
                // written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                // Byte 2 comes from mixButtom.mode, not from the MB_Mode that OPEN sets, so it
                // holds whatever that field contains when the row is written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;

                // Low byte first: a speed of 500 (0x01F4) puts 0xF4 in byte 4 and 0x01 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)RollSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(RollSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RollColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RollColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RollColor.Color.B;

                // Writing the flag after the colour is harmless, because the row is only complete
                // once writeAddr moves below.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // writeAddr advances after the row is filled, and the modulo wraps it within 512
                // rows, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
        /// <summary>
        /// The constructor is empty because all settings are kept in NavigationViewModel.Instance.
        /// </summary>
        public MB_RollViewModel()
        {
        }
    }
}

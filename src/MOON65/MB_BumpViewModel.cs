/*
 * Reads and writes the bump settings in NavigationViewModel.Instance.mixButtom.bump and turns them
 * into a device row. Every accepted property change increments newTaskID, and the values live in
 * the shared struct rather than in this class. OPEN lazily creates the page thread, sets MB_Mode
 * to bump and enables the page, while CLOSE resets mre and disables it. PageThread_Proc writes a
 * fixed three-byte header, the speed in two bytes, the custom-RGB flag and the colour into the
 * active connection's send ring, then moves to the next of its 512 rows.
 */
namespace RenraDex.Keyboard.MOON65
{
    using RenraDex.Helpers;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class MB_BumpViewModel : ViewModelBase
    {
        /// <summary>
        /// Null until Instance is first read.
        /// </summary>
        private static MB_BumpViewModel _instance;

        /// <summary>
        /// Lazily creates the one shared instance; assigning null forces a new one on the next get.
        /// </summary>
        public static MB_BumpViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_BumpViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// Stored as a ushort, so 65537 becomes 1. An equal value returns early without
        /// incrementing newTaskID.
        /// </summary>
        public int BumpSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.bump.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.bump.speed1 == value)
                    return;
                NavigationViewModel.Instance.mixButtom.bump.speed1 = (ushort)value;
                ++newTaskID;
            }
        }

        public SolidColorBrush BumpColor
        {
            // Every get returns a new brush made from the stored channel bytes.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.bump.r, NavigationViewModel.Instance.mixButtom.bump.g, NavigationViewModel.Instance.mixButtom.bump.b));
            set
            {
                // Skipped while the page is disabled or when the colour is unchanged, so newTaskID
                // advances only on an actual edit made with the page open.
                if (!IsEnabled || NavigationViewModel.Instance.mixButtom.bump.r == value.Color.R && 
NavigationViewModel.Instance.mixButtom.bump.g == value.Color.G && NavigationViewModel.Instance.mixButtom.bump.b == value.Color.B)
                    return;
                NavigationViewModel.Instance.mixButtom.bump.r = value.Color.R;
                NavigationViewModel.Instance.mixButtom.bump.g = value.Color.G;
                NavigationViewModel.Instance.mixButtom.bump.b = value.Color.B;
                ++newTaskID;
            }
        }

        /// <summary>
        /// No equality check: each set stores the byte and increments newTaskID.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixButtom.bump.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixButtom.bump.isCustomRGB = value;
                ++newTaskID;
            }
        }

        /// <summary>
        /// The page load reuses the OPEN path, so GlobalValue.PAGE_CMD_OPEN must parse as
        /// mb_bump_page_cmd.OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) => this.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);

        public override bool PageCmd_CanExecute(object parameter) => true;

        public override void PageCmd_Execute(object parameter)
        {
            // The case-insensitive parse throws on names that are not members; other members reach
            // no case and do nothing.
            switch ((mb_bump_page_cmd)Enum.Parse(typeof(mb_bump_page_cmd), (string)parameter, true))
            {
                case mb_bump_page_cmd.OPEN:
                    // The thread is created only on the first OPEN.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // MB_Mode is shared, so this replaces the mode another page set.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BUMP;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case mb_bump_page_cmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Without an active connection, nothing is written and the write position is
            // unchanged.
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
            // Byte 2 is 15 on this page; byte 3 is not written.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 15;
            // Speed is split low byte first: 500 is 0x01F4, so byte 4 gets 244 and byte 5 gets 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BumpSpeed;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BumpSpeed >> 8);
            // This method does not write bytes 6 and 7.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BumpColor.Color.R;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BumpColor.Color.G;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BumpColor.Color.B;
            // Advances to the next row, wrapping 511 back to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr + 1) % 512;
        }
    }
}

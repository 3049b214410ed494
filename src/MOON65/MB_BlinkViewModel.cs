/*
 * Binds blink settings held in NavigationViewModel.Instance.mixButtom.blink and packs them into a
 * row of the active connection's send ring. The properties read and write that shared struct
 * directly, and each change they accept increments newTaskID. PageCmd_Execute acts on OPEN, which
 * creates the page thread once, sets MB_Mode to blink and enables the page, and on CLOSE, which
 * resets mre and disables it. PageThread_Proc builds a row from the current values: a three-byte
 * header, the direction, a two-byte speed, the custom-RGB flag and the colour.
 */
namespace RenraDex.Keyboard.MOON65
{
    using RenraDex.Helpers;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class MB_BlinkViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first get.
        /// </summary>
        private static MB_BlinkViewModel _instance;

        /// <summary>
        /// The first get creates the shared instance. Setting null makes the next get create a
        /// fresh one.
        /// </summary>
        public static MB_BlinkViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_BlinkViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// Stored as a ushort, so values outside 0 to 65535 wrap; 65536 is stored as 0. A set equal
        /// to the stored value returns early and does not increment newTaskID.
        /// </summary>
        public int BlinkSpeed
        {
            get => NavigationViewModel.Instance.mixButtom.blink.speed1;
            set
            {
                if (NavigationViewModel.Instance.mixButtom.blink.speed1 == value)
                    return;
                NavigationViewModel.Instance.mixButtom.blink.speed1 = (ushort)value;
                ++newTaskID;
            }
        }

        public SolidColorBrush BlinkColor
        {
            // Each get builds a new brush from the stored r, g and b bytes.
            get => new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixButtom.blink.r, NavigationViewModel.Instance.mixButtom.blink.g, NavigationViewModel.Instance.mixButtom.blink.b));
            set
            {
                // Ignored while the page is disabled, so a picker firing before OPEN or after
                // CLOSE leaves the colour alone. An unchanged colour is also skipped, so newTaskID
                // moves only on real edits.
                if (!IsEnabled || NavigationViewModel.Instance.mixButtom.blink.r == value.Color.R && NavigationViewModel.Instance.mixButtom.blink.g == value.Color.G && NavigationViewModel.Instance.mixButtom.blink.b == value.Color.B)
                    return;
                NavigationViewModel.Instance.mixButtom.blink.r = value.Color.R;
                NavigationViewModel.Instance.mixButtom.blink.g = value.Color.G;
                NavigationViewModel.Instance.mixButtom.blink.b = value.Color.B;
                ++newTaskID;
            }
        }

        /// <summary>
        /// Every set stores the byte and increments newTaskID, with no check for an unchanged
        /// value, unlike BlinkSpeed and BlinkColor.
        /// </summary>
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixButtom.blink.isCustomRGB;
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.isCustomRGB = value;
                ++newTaskID;
            }
        }

        /// <summary>
        /// Like IsCustomRGB, every set stores the byte and increments newTaskID.
        /// </summary>
        public byte Dir
        {
            get => NavigationViewModel.Instance.mixButtom.blink.dir;
            set
            {
                NavigationViewModel.Instance.mixButtom.blink.dir = value;
                ++newTaskID;
            }
        }

        /// <summary>
        /// Loading the page runs OPEN through PageCmd, so GlobalValue.PAGE_CMD_OPEN must parse as
        /// mb_blink_page_cmd.OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) => this.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);

        public override bool PageCmd_CanExecute(object parameter) => true;

        public override void PageCmd_Execute(object parameter)
        {
            // Names are matched ignoring case. A name that is not a member makes Enum.Parse throw,
            // and members other than OPEN and CLOSE have no effect.
            switch ((mb_blink_page_cmd)Enum.Parse(typeof(mb_blink_page_cmd), (string)parameter, true))
            {
                case mb_blink_page_cmd.OPEN:
                    // Only the first OPEN creates the thread; later ones reuse it and set mre
                    // again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // MB_Mode is shared on NavigationViewModel, so this replaces the mode another
                    // page set.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.BLINK;
                    ++newTaskID;
                    IsEnabled = true;
                    break;
                case mb_blink_page_cmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // With no active connection (conn_index -1), nothing is written and writeAddr stays
            // put.
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
            // Byte 2 is the only header byte that differs between the mode pages: 18 here, 3 for
            // breath, 15 for bump and 14 for cross.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 18;
            // Blink is the only one of these pages that writes byte 3, filling it with Dir.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Dir;
            // Speed goes in low byte first: 300 is 0x012C, so byte 4 gets 44 and byte 5 gets 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);
            // This method does not write bytes 6 and 7.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
            // Each colour byte reads BlinkColor again, which builds a new brush from the same
            // stored bytes.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BlinkColor.Color.R;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BlinkColor.Color.G;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BlinkColor.Color.B;
            // Moves to the next of 512 rows, wrapping 511 back to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr + 1) % 512;
        }
    }
}

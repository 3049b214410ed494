/*
 * Edits the ladder speed, color, custom-color flag and Dir byte, all kept in the shared
 * NavigationViewModel.Instance.mixButtom.ladder record, and packs them into one record of the
 * active connection's send buffer. PageCmd_Execute turns a string into MB_LadderPageCmd. OPEN
 * starts the page thread once, sets mre, sets MB_Mode from MB_MODE_CMD.LADDER, bumps newTaskID and
 * sets IsEnabled. CLOSE resets mre and clears IsEnabled, after which the color setter ignores
 * input. PageThread_Proc reads every value through the properties at send time, and each setter
 * that stores a value bumps newTaskID.
 */
namespace RenraDex.Keyboard.SK75
{
    using Helpers;
    using System;
    using System.Windows.Media;

    public class MB_LadderViewModel : Helpers.ViewModelBase
    {
        private static MB_LadderViewModel instance;

        /// <summary>
        /// Built on first access without a lock. A set replaces the instance, and a null set lets
        /// the next get create another.
        /// </summary>
        public static MB_LadderViewModel Instance
        {
            get
            {
                if (MB_LadderViewModel.instance == null)
                {
                    MB_LadderViewModel.instance = new MB_LadderViewModel();
                }
                return MB_LadderViewModel.instance;
            }
            set
            {
                MB_LadderViewModel.instance = value;
            }
        }

        public int LadderSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.speed1;
            }
            set
            {
                // The comparison is done as int, so only a real change is stored and counted. The
                // ushort cast keeps the low 16 bits, so 70000 is stored as 4464.
                if (NavigationViewModel.Instance.mixButtom.ladder.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.ladder.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush LadderColor
        {
            get
            {
                // Each read wraps the stored r, g and b in a new brush. Editing that brush leaves
                // the stored color unchanged.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.ladder.r, NavigationViewModel.Instance.mixButtom.ladder.g, NavigationViewModel.Instance.mixButtom.ladder.b));
            }
            set
            {
                // The new color is ignored unless the page is enabled and at least one of R, G or
                // B differs. Because IsEnabled short-circuits, a null value throws only while the
                // page is open.
                if (base.IsEnabled && (((NavigationViewModel.Instance.mixButtom.ladder.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.ladder.g != value.Color.G)) || (NavigationViewModel.Instance.mixButtom.ladder.b != value.Color.B)))
                {
                    NavigationViewModel.Instance.mixButtom.ladder.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.ladder.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.ladder.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB;
            }
            set
            {
                // The flag is written and newTaskID is bumped on every set, even if the value is
                // the same.
                NavigationViewModel.Instance.mixButtom.ladder.isCustomRGB = value;
                newTaskID++;
            }
        }

        public byte Dir
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.ladder.dir;
            }
            set
            {
                // Like IsCustomRGB, Dir has no change check, so assigning the current value still
                // bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.ladder.dir = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading goes through PageCmd, so it follows the same parse and switch path as a
            // command from the view.
            this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. A name not in the enum throws ArgumentException, a non-string
            // parameter throws InvalidCastException, and a parsed value other than OPEN or CLOSE
            // does nothing.
            switch ((MB_LadderPageCmd)Enum.Parse(typeof(MB_LadderPageCmd), (string)parameter, true))
            {
                case MB_LadderPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null. A repeated OPEN skips it
                    // and just sets mre.
                    if (base.tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    base.mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LADDER;
                    newTaskID++;
                    base.IsEnabled = true;
                    return;

                case MB_LadderPageCmd.CLOSE:
                    base.mre.Reset();
                    base.IsEnabled = false;
                    return;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, no record is written. Otherwise conn_index indexes
            // fastConnList directly.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 11;
                // Byte 3 carries Dir. Among the records built in this document, only this one
                // fills that byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = this.Dir;
                // The speed goes low byte first: 1000 (0x03E8) puts 0xE8 in byte 4 and 0x03 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.LadderSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.LadderSpeed >> 8);
                // Byte 8 holds the flag, followed by R, G and B in bytes 9 to 11. Each color read
                // builds a new brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.LadderColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.LadderColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.LadderColor.Color.B;
                // The record is complete before writeAddr advances. The modulo by 0x200 sends slot
                // 511's successor back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }
        }
    }
}

/*
 * Edits the love speed, color and custom-color flag, which live in the shared
 * NavigationViewModel.Instance.mixButtom.love record, and turns them into one record in the send
 * buffer of the connection at conn_index. A string command drives the page. OPEN starts the page
 * thread if tPage is unset, sets mre, sets MB_Mode from MB_MODE_CMD.LOVE, bumps newTaskID and
 * enables color edits. CLOSE resets mre and disables them. Every stored change bumps newTaskID,
 * and PageThread_Proc reads the current values through the properties each time it builds a
 * record.
 */
namespace RenraDex.Keyboard.SK75
{
    using Helpers;
    using System;
    using System.Windows.Media;

    public class MB_LoveViewModel : Helpers.ViewModelBase
    {
        private static MB_LoveViewModel instance;

        /// <summary>
        /// Lazily created on the first get, with no locking. The setter can swap in another
        /// instance, or null to force a rebuild on the next get.
        /// </summary>
        public static MB_LoveViewModel Instance
        {
            get
            {
                if (MB_LoveViewModel.instance == null)
                {
                    MB_LoveViewModel.instance = new MB_LoveViewModel();
                }
                return MB_LoveViewModel.instance;
            }
            set
            {
                MB_LoveViewModel.instance = value;
            }
        }

        public int LoveSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.love.speed1;
            }
            set
            {
                // The int comparison skips unchanged values, so newTaskID moves only on a real
                // change. Casting to ushort keeps the low 16 bits, turning -2 into 65534.
                if (NavigationViewModel.Instance.mixButtom.love.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.love.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush LoveColor
        {
            get
            {
                // A new brush is made from the stored bytes on every read. Changes to it are not
                // written back.
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.love.r, NavigationViewModel.Instance.mixButtom.love.g, NavigationViewModel.Instance.mixButtom.love.b));
            }
            set
            {
                // The color is stored only while IsEnabled is true, which OPEN sets and CLOSE
                // clears, and only if some channel differs. A null brush throws only when
                // IsEnabled is true.
                if (base.IsEnabled && (((NavigationViewModel.Instance.mixButtom.love.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.love.g != value.Color.G)) || (NavigationViewModel.Instance.mixButtom.love.b != value.Color.B)))
                {
                    NavigationViewModel.Instance.mixButtom.love.r = value.Color.R;
                    NavigationViewModel.Instance.mixButtom.love.g = value.Color.G;
                    NavigationViewModel.Instance.mixButtom.love.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.love.isCustomRGB;
            }
            set
            {
                // No equality check here: every assignment stores the flag and bumps newTaskID.
                NavigationViewModel.Instance.mixButtom.love.isCustomRGB = value;
                newTaskID++;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load runs through PageCmd, reusing the same parse and switch as commands from
            // the view.
            this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when parsing. An unknown name raises ArgumentException, a non-string
            // parameter raises InvalidCastException, and a value other than OPEN or CLOSE is
            // ignored.
            switch ((MB_LovePageCmd)Enum.Parse(typeof(MB_LovePageCmd), (string)parameter, true))
            {
                case MB_LovePageCmd.OPEN:
                    // The page thread is set up only while tPage is null, so reopening only sets
                    // mre again.
                    if (base.tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    base.mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.LOVE;
                    newTaskID++;
                    base.IsEnabled = true;
                    return;

                case MB_LovePageCmd.CLOSE:
                    base.mre.Reset();
                    base.IsEnabled = false;
                    return;
            }
        }

        public override void PageThread_Proc()
        {
            // When conn_index is -1, nothing is queued. Other values index fastConnList directly.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 20;
                // The speed is little-endian: 513 (0x0201) writes 0x01 to byte 4 and 0x02 to byte
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.LoveSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.LoveSpeed >> 8);
                // Bytes 8 to 11 carry the flag, then R, G and B. Each color byte comes from its
                // own new LoveColor brush.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = this.IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.LoveColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.LoveColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.LoveColor.Color.B;
                // The slot is filled before writeAddr moves. The modulo wraps the index at 0x200,
                // so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }
        }
    }
}

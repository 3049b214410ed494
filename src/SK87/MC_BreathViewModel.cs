/*
 * Exposes the breath effect's speed, colour and custom-colour flag as bindable properties that
 * read and write NavigationViewModel.Instance.mixCircle.breath directly, so this view model keeps
 * no copy of its own. Opening the page through PageCmd starts the page thread when tPage is null,
 * sets mre, selects the breath mode in MC_Mode and increments newTaskID. Closing the page resets
 * mre and clears IsEnabled. PageThread_Proc writes one report row holding the stored settings into
 * the connected device's send ring and then advances the ring's write pointer, while each setter
 * increments newTaskID when it stores a value.
 */
using System;

namespace RenraDex.Keyboard.SK87
{
    public class MC_BreathViewModel : Helpers.ViewModelBase
    {
        static MC_BreathViewModel _instance = null;
        /// <summary>
        /// Created lazily on the first get; the setter can replace the shared instance, and
        /// assigning null makes the next get build a fresh one.
        /// </summary>
        public static MC_BreathViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_BreathViewModel();
                }
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// The setter stores only when the value differs and then increments newTaskID; the cast to
        /// UInt16 keeps the low 16 bits, so 70000 is stored and read back as 4464.
        /// </summary>
        public int BreathSpeed
        {
            set
            {
                if (NavigationViewModel.Instance.mixCircle.breath.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.breath.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
            get => NavigationViewModel.Instance.mixCircle.breath.speed1;
        }
        public System.Windows.Media.SolidColorBrush BreathColor
        {
            set
            {
                // Only red, green and blue are compared and stored, so a brush that differs only
                // in alpha changes nothing; a null brush throws on value.Color.
                if ((NavigationViewModel.Instance.mixCircle.breath.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.breath.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.breath.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.breath.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.breath.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.breath.b = value.Color.B;
                    newTaskID++;

                }
            }
            // Every read builds a new opaque brush from the three stored bytes, so a caller never
            // holds the stored state itself.
            get => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.breath.r, NavigationViewModel.Instance.mixCircle.breath.g, NavigationViewModel.Instance.mixCircle.breath.b));
        }
        public byte IsCustomRGB
        {
            // Unlike the speed and colour setters, this one increments newTaskID on every
            // assignment, even when the same byte is written again.
            set { NavigationViewModel.Instance.mixCircle.breath.isCustomRGB = value; newTaskID++; }
            get => NavigationViewModel.Instance.mixCircle.breath.isCustomRGB;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Sends a looked-up command string through PageCmd, so loading the page takes the same
            // parsing path as any other command.
            PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            // Always true, so this command is never disabled.
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parses the parameter case-insensitively into MC_BreathPageCmd; a null parameter, a
            // non-string or a name not in the enum throws before any state changes.
            MC_BreathPageCmd pageCmd = (MC_BreathPageCmd)Enum.Parse(typeof(MC_BreathPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MC_BreathPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so reopening the page
                    // reuses the existing tPage.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // Selecting the mode and incrementing newTaskID on open makes the open itself
                    // count as a change, just as a property setter would.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BREATH;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_BreathPageCmd.CLOSE:
                    // CLOSE leaves MC_Mode, the stored settings and tPage as they are; only mre
                    // and IsEnabled change.
                    mre.Reset();
                    {
                        IsEnabled = false;
                    }
                    break;


            }

        }
        public override void PageThread_Proc()
        {
            // With conn_index at -1 the method writes nothing, so the ring is only touched for a
            // selected entry of fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                // Each report fills one row of the two-dimensional data array at the current
                // writeAddr; columns 2, 6 and 7 are not written here and keep whatever that row
                // held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;//同步传输报文0x08指令
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;//配置指令
      
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;//灯光指示 混合光环呼吸灯  
                // Speed is split low byte first: a speed of 300 (0x012C) puts 44 (0x2C) in column
                // 4 and 1 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(BreathSpeed);//速度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BreathSpeed >> 8);//速度


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Columns 9 to 11 carry red, green and blue in that order, right after the
                // custom-colour flag in column 8.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = BreathColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = BreathColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = BreathColor.Color.B;

                // The pointer moves only after the whole row is written, and the modulo keeps it
                // in 0..511: from 511 it becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;//写指针加1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;//控制在指定范围内



            }
        }
    }
}

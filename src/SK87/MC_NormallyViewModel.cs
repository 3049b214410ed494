/*
 * Exposes the steady-light effect's colour and custom-colour flag, stored in
 * NavigationViewModel.Instance.mixCircle.normally, and writes them to the connected device's send
 * ring. Opening the page starts the page thread when tPage is null, sets mre, switches MC_Mode to
 * the steady mode and increments newTaskID; closing resets mre and clears IsEnabled. A colour
 * change stores the three bytes, increments newTaskID and raises a property-changed notification.
 * PageThread_Proc writes one report row with the mode, flag and colour, then advances the write
 * pointer.
 */
using System;

namespace RenraDex.Keyboard.SK87
{
    public class MC_NormallyViewModel : Helpers.ViewModelBase
    {
        static MC_NormallyViewModel _instance = null;
        /// <summary>
        /// Created lazily on the first get; assigning null through the setter makes the next get
        /// build a new instance.
        /// </summary>
        public static MC_NormallyViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MC_NormallyViewModel();
                }
                return _instance;
            }
            set => _instance = value;
        }


        public System.Windows.Media.SolidColorBrush NormallyColor
        {
            set
            {
                // Only red, green and blue are compared, so a brush that differs only in alpha is
                // ignored; a null brush throws on value.Color.
                if ((NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R) ||
                    (NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G) ||
                    (NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;
                    newTaskID++;
                    // Raised after all three bytes are stored, so a handler that reads the colour
                    // back sees the new value; the property name comes from a lookup.
                    RaisePropertyChanged(CalvaTec_Language.Language.ChineseStringMatch(20778));
                }
            }
            // Each read builds a new opaque brush from the stored bytes.
            get => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b));
        }

        public byte IsCustomRGB
        {
            // Increments newTaskID on every assignment, even when the same byte is written again.
            set { NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value; newTaskID++; }
            get => NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page sends a looked-up command string through PageCmd.
            PageCmd.Execute(CalvaTec_Language.Language.ChineseStringMatch(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; an unknown name, a null or a non-string parameter throws
            // before any state changes.
            MC_NormallyPageCmd pageCmd = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MC_NormallyPageCmd.OPEN:
                    // Initialised with 30 only while tPage is null, so reopening reuses the
                    // existing thread object.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // Setting the mode and incrementing newTaskID on open counts as a change even
                    // if no property was touched.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    // CLOSE changes only mre and IsEnabled; the stored colour and flag remain.
                    mre.Reset();
                    {
                        IsEnabled = false;
                    }
                    break;
            }

        }
        public override void PageThread_Proc()
        {
            // Nothing is written while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;//同步传输报文0x08指令
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;//配置指令


                // This mode sends no speed: columns 2 and 4 to 7 are not written and keep whatever
                // the row held before.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;//灯光指示 混合光环常亮  

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;

                // Each NormallyColor read builds a new brush, all from the same stored bytes; red,
                // green and blue go to columns 9, 10 and 11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // Moved only after the row is complete; the modulo keeps it in 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;//写指针加1
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;//控制在指定范围内
            }

        }
    }
}

/*
 * Ripple-effect page model that edits the speed, colour and custom-RGB flag held in
 * NavigationViewModel.Instance.mixButtom.ripple and hands them to the device through a send ring.
 * Each accepted edit increments newTaskID. PageCmd_Execute must receive OPEN before colour edits
 * take effect, because OPEN both starts the page thread (once) and sets IsEnabled. CLOSE resets
 * mre and clears IsEnabled. PageThread_Proc writes one row per call at sendBuf.writeAddr and then
 * moves the index on, wrapping at 512.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.ID68
{
    public class MB_RippleViewModel : ViewModelBase
    {
        private static MB_RippleViewModel _Instance;
        public static MB_RippleViewModel Instance
        {
            // This is a lazy singleton. Assigning null makes the next get construct a new
            // instance.
            get { return _Instance ?? (_Instance = new MB_RippleViewModel()); }
            set { _Instance = value; }
        }

        public int RippleSpeed
        {
            get { return NavigationViewModel.Instance.mixButtom.ripple.speed1; }
            set
            {
                // Only a real change is stored and counted. Values that do not fit a ushort never
                // compare equal to the stored field.
                if (NavigationViewModel.Instance.mixButtom.ripple.speed1!= value)
                {
                    NavigationViewModel.Instance.mixButtom.ripple.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB; }
            // This setter writes and counts on every set, whether or not the value is equal.
            set { NavigationViewModel.Instance.mixButtom.ripple.isCustomRGB = value; newTaskID++; }
        }

        public SolidColorBrush RippleColor
        {
            // Each read allocates a new opaque brush from the stored channels.
            get { return new SolidColorBrush(System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixButtom.ripple.r, NavigationViewModel.Instance.mixButtom.ripple.g, NavigationViewModel.Instance.mixButtom.ripple.b)); }
            set
            {
                // A closed page drops colour edits silently, and the stored colour and newTaskID
                // stay as they were.
                if (IsEnabled)
                {
                    if ((NavigationViewModel.Instance.mixButtom.ripple.r != value.Color.R) || (NavigationViewModel.Instance.mixButtom.ripple.g != value.Color.G) || (NavigationViewModel.Instance.mixButtom.ripple.b != value.Color.B))
                    {
                        NavigationViewModel.Instance.mixButtom.ripple.r = value.Color.R;
                        NavigationViewModel.Instance.mixButtom.ripple.g = value.Color.G;
                        NavigationViewModel.Instance.mixButtom.ripple.b = value.Color.B;
                        newTaskID++;
                    }
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The page opens itself on load by passing a string-table entry to PageCmd, which must
            // parse it as an MB_RipplePageCmd.
            PageCmd.Execute(StringTable.Get(16800));
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case and throws on unknown names, and the cast throws on a
            // non-string parameter.
            switch ((MB_RipplePageCmd)Enum.Parse(typeof(MB_RipplePageCmd), (string)parameter, true))
            {
                case MB_RipplePageCmd.OPEN:
                    // A second OPEN skips PageThreadInit because tPage is already set.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    // OPEN records 8 in MB_Mode, and the page thread always sends 8 in byte 2.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.RIPPLE;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MB_RipplePageCmd.CLOSE:
                    // The thread is kept, and only mre is reset.
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // The connection index must be other than -1, because fastConnList is indexed with it
            // directly.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 is this page's constant 8, not read from the shared mixButtom.mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 8;
                // The speed's low byte goes in byte 4 and its high byte in byte 5, so 258 gives 2
                // and 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)RippleSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(RippleSpeed >> 8);
                // The colour fills bytes 9 to 11 from three separate reads of RippleColor.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RippleColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = RippleColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = RippleColor.Color.B;
                // Byte 8 is written after the colour. The order within the row does not matter,
                // because writeAddr moves only afterwards.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // After the increment, the modulo turns 512 back into 0, so the ring reuses row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}

/*
 * Edits the speed, colour and custom-colour flag of one lighting mode and hands them to the
 * connected keyboard. The settings are stored in NavigationViewModel.Instance.mixCircle.blink, not
 * in this object, so the properties are thin views over that shared struct. OPEN starts the page
 * thread once, sets mre, switches MC_Mode to this mode and bumps newTaskID; CLOSE resets mre and
 * disables the page. PageThread_Proc reads the properties at the moment it runs and writes them
 * into a single row of the active connection's send buffer.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK98
{
    public class MC_BlinkViewModel : Helpers.ViewModelBase
    {
        #region singleton
        /// <summary>
        /// The single instance is created on the first read of Instance; assigning through the
        /// setter replaces it, and null forces a rebuild on the next read.
        /// </summary>
        static MC_BlinkViewModel _Instance;
        public static MC_BlinkViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_BlinkViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region style ViewModels
        public int BlinkSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.speed1; }
            // A value outside 0 to 65535 wraps through the UInt16 cast, for example 65540 becomes
            // 4; newTaskID changes only when the int differs from what is stored.
            set
            {
                if (NavigationViewModel.Instance.mixCircle.blink.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.blink.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }
        public SolidColorBrush BlinkColor
        {
            // A new brush is made on every read from the three stored bytes, with full opacity.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.blink.r, NavigationViewModel.Instance.mixCircle.blink.g, NavigationViewModel.Instance.mixCircle.blink.b)); }
            set
            {
                // The setter copies red, green and blue only; if none of them changes, nothing is
                // stored and newTaskID stays put.
                if (NavigationViewModel.Instance.mixCircle.blink.r != value.Color.R || NavigationViewModel.Instance.mixCircle.blink.g != value.Color.G || NavigationViewModel.Instance.mixCircle.blink.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.blink.r = (value.Color.R);
                    NavigationViewModel.Instance.mixCircle.blink.g = (value.Color.G);
                    NavigationViewModel.Instance.mixCircle.blink.b = (value.Color.B);
                    newTaskID++;
                }
            }
        }
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.blink.isCustomRGB; }
            // This setter always bumps newTaskID, including when the same flag value is assigned
            // again.
            set { NavigationViewModel.Instance.mixCircle.blink.isCustomRGB = value; newTaskID++; }
        }
        #endregion

        #region override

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
            // Enum names match regardless of case; an unrecognised name throws, and so does a
            // parameter that is not a string.
            var cmdType = (MC_BlinkPageCmd)Enum.Parse(typeof(MC_BlinkPageCmd), (string)parameter, true);
            switch (cmdType)
            {
                case MC_BlinkPageCmd.OPEN:
                    // Only the first OPEN finds tPage null, so PageThreadInit is called a single
                    // time.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.BLINK;
                    newTaskID++;
                    IsEnabled = true;
                    break;

                case MC_BlinkPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Without a connection, signalled by conn_index -1, no bytes are written and writeAddr
            // is not advanced.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // This view model writes 8 in column 3, which differs from the value the gradient,
                // stream and reptile view models put there.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 8;

                // The speed occupies two bytes, low first: 258 puts 2 in column 4 and 1 in column
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)BlinkSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(BlinkSpeed >> 8);

                // The flag goes in column 8 and red, green and blue in columns 9 to 11; each
                // colour byte comes from a separate BlinkColor read.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (BlinkColor.Color.R);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (BlinkColor.Color.G);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (BlinkColor.Color.B);

                // The row index grows by one and wraps modulo 512, so the buffer rows are reused
                // in a ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}

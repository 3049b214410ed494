/*
 * Edits the speed, colour and custom-colour flag of one lighting mode and queues them for the
 * connected device. All three values live in NavigationViewModel.Instance.mixCircle.apm_reptile,
 * and each property reads or writes that shared struct directly. OPEN starts the page thread on
 * first use, sets mre, makes this mode current through MC_Mode and bumps newTaskID; CLOSE resets
 * mre and disables the page. PageThread_Proc copies the current values into one row of the send
 * buffer of the active connection, so the device sees whatever the struct holds when that method
 * runs.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.SK98
{
    public class MC_ApmReptileViewModel : Helpers.ViewModelBase
    {
        #region singleton
        /// <summary>
        /// Created lazily on the first read of Instance; the setter lets any code swap in another
        /// object, and null makes the next read build a new one.
        /// </summary>
        static MC_ApmReptileViewModel _Instance;
        public static MC_ApmReptileViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmReptileViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region style ViewModels
        public int ApmReptileSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1; }
            // Values pass through a UInt16 cast, so 65536 becomes 0 and -1 becomes 65535;
            // newTaskID only moves when the int differs from the stored speed.
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (UInt16)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush ApmReptileColor
        {
            // Each read builds a new brush from the stored r, g and b, so alpha is always 255
            // whatever was set.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b)); }
            set
            {
                // Only the red, green and blue channels are compared and stored; a brush differing
                // only in alpha changes nothing and leaves newTaskID alone.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = (value.Color.R);
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = (value.Color.G);
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = (value.Color.B);
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            // Unlike the speed and colour setters, this bumps newTaskID on every assignment, even
            // when the flag already holds that value.
            set { NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value; newTaskID++; }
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
            // Case is ignored when matching the enum name; an unknown name throws, and a parameter
            // that is not a string fails the cast.
            var cmdType = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (cmdType)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // PageThreadInit is reached only while tPage is null, so the page thread is
                    // started once and reused by later OPENs.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_REPTILE;
                    newTaskID++;

                    IsEnabled = true;
                    break;

                case MC_ApmReptilePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued and writeAddr keeps its value when conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Column 3 holds 9 here, while the gradient, stream and blink view models write 1,
                // 2 and 8 there; columns 0 and 1 match theirs.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 9;

                // Speed is split into two bytes, low first: 1000 gives 232 in column 4 and 3 in
                // column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);

                // Columns 8 to 11 carry the custom-colour flag and then red, green and blue;
                // columns 6 and 7 are not written by this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (ApmReptileColor.Color.R);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (ApmReptileColor.Color.G);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (ApmReptileColor.Color.B);

                // The write position advances one row and wraps modulo 512, so row 511 is followed
                // by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}

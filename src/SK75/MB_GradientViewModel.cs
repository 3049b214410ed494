/*
 * Keeps the gradient speed in the shared NavigationViewModel.Instance.mixButtom.gradient record
 * rather than in this object, so other code reading that record sees edits at once.
 * PageCmd_Execute handles string commands: OPEN starts the page thread once, sets mre, sets
 * MB_Mode, bumps newTaskID and enables the page, while CLOSE resets mre and disables it.
 * PageThread_Proc copies mixButtom.mode and the speed into the slot at writeAddr in the active
 * connection's send buffer, then advances writeAddr.
 */
namespace RenraDex.Keyboard.SK75
{
    using Helpers;
    using System;

    public class MB_GradientViewModel : Helpers.ViewModelBase
    {
        private static MB_GradientViewModel instance;

        /// <summary>
        /// Created lazily on the first get, with no lock. Assigning replaces the shared instance,
        /// and assigning null makes the next get build a fresh one.
        /// </summary>
        public static MB_GradientViewModel Instance
        {
            get
            {
                if (MB_GradientViewModel.instance == null)
                {
                    MB_GradientViewModel.instance = new MB_GradientViewModel();
                }
                return MB_GradientViewModel.instance;
            }
            set
            {
                MB_GradientViewModel.instance = value;
            }
        }

        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixButtom.gradient.speed1;
            }
            set
            {
                // The comparison is done as int, so setting the stored value again leaves
                // newTaskID alone. A changed value is cast to ushort, which keeps only its low 16
                // bits: 65537 is stored as 1 and -1 as 65535.
                if (NavigationViewModel.Instance.mixButtom.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixButtom.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load reuses PageCmd, so it goes through the same parse and switch as a command
            // from the view.
            this.PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "close" matches CLOSE. A name not in MB_GradientPageCmd
            // throws ArgumentException, and a non-string parameter throws InvalidCastException at
            // the cast.
            switch ((MB_GradientPageCmd)Enum.Parse(typeof(MB_GradientPageCmd), (string)parameter, true))
            {
                case MB_GradientPageCmd.OPEN:
                    // PageThreadInit(30) is called only while tPage is null. Once tPage is set, a
                    // later OPEN just sets mre again.
                    if (base.tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    base.mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.GRADIENT;
                    newTaskID++;
                    base.IsEnabled = true;
                    return;

                case MB_GradientPageCmd.CLOSE:
                    base.mre.Reset();
                    base.IsEnabled = false;
                    return;
            }
        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                // Byte 2 is read from mixButtom.mode each time a record is built; it is not fixed
                // in this method.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mixButtom.mode;
                // The speed is stored low byte first. For 786 (0x0312), byte 4 gets 0x12 and byte
                // 5 gets 0x03.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)this.GradientSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(this.GradientSpeed >> 8);
                // writeAddr moves only after the slot is filled. The modulo wraps it at 0x200, so
                // slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }
        }
    }
}

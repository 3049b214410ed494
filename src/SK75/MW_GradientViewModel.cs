/*
 * Edits the gradient speed held in NavigationViewModel.Instance.mixWheel.gradient and, while the
 * page is open, writes it into one row of the connected device's send buffer. OPEN sets up the
 * page thread on first use, stores 2 in MW_Light_Mode and bumps newTaskID. PageThread_Proc then
 * copies MW_Light_Mode and the speed into the row at writeAddr and moves writeAddr to the next
 * row.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// 流光
    /// </summary>
    public class MW_GradientViewModel : ViewModelBase
    {
        private static MW_GradientViewModel _theInstance = null;
        /// <summary>
        /// The first get creates the instance, and assigning null makes the next get build a new
        /// one.
        /// </summary>
        public static MW_GradientViewModel Instance
        {
            get { if (_theInstance == null) _theInstance = new MW_GradientViewModel(); return _theInstance; }
            set { _theInstance = value; }
        }

        /// <summary>
        /// 流速度
        /// </summary>
        public int GradientSpeed
        {
            get { return NavigationViewModel.Instance.mixWheel.gradient.speed1; }
            set
            {
                // Only a changed value is stored and bumps newTaskID. The value is cast to byte on
                // the way in, so 300 would be kept as 44.
                if (NavigationViewModel.Instance.mixWheel.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.gradient.speed1 = (byte)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also works. A name that is not in MW_GradientPageCmd
            // makes Enum.Parse throw, and a parameter that is not a string fails the cast.
            switch ((MW_GradientPageCmd)Enum.Parse(typeof(MW_GradientPageCmd), (string)parameter, true))
            {
                case MW_GradientPageCmd.OPEN:
                    // PageThreadInit runs only while tPage is still null, so a later OPEN only
                    // sets mre again.
                    if (tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MW_Light_Mode = 2;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MW_GradientPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // The write is skipped at -1 because that index would be out of range for
            // fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;
                // Byte 3 carries MW_Light_Mode, which OPEN set to 2. Column 2 and the columns past
                // 5 keep whatever the row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MW_Light_Mode;
                // The speed is split low byte first: 0x0123 would put 0x23 in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed >> 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);
                // writeAddr wraps at 512, so after row 511 the next write goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Edits the flow speed kept in NavigationViewModel.Instance.mixWheel.stream and, while the page is
 * open, writes it into one row of the connected device's send buffer. OPEN sets up the page thread
 * if tPage is still null, sets MW_Light_Mode to 3 and bumps newTaskID. CLOSE resets mre and
 * disables the page. Each PageThread_Proc call fills the row at writeAddr and then moves writeAddr
 * on.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// 波浪
    /// </summary>
    public class MW_StreamViewModel : ViewModelBase
    {
        private static MW_StreamViewModel _theInstance = null;
        /// <summary>
        /// The getter creates the instance on first use. A null assignment makes the next get
        /// create another.
        /// </summary>
        public static MW_StreamViewModel Instance
        {
            get { if (_theInstance == null) _theInstance = new MW_StreamViewModel(); return _theInstance; }
            set { _theInstance = value; }
        }

        /// <summary>
        /// 流动速度
        /// </summary>
        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixWheel.stream.speed1; }
            set
            {
                // Setting an equal value does nothing. A different value is cast to byte, so 260
                // would be stored as 4, and newTaskID is bumped.
                if (NavigationViewModel.Instance.mixWheel.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.stream.speed1 = (byte)value;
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
            // The match ignores case. A string outside MW_StreamPageCmd throws from Enum.Parse,
            // and a parameter that is not a string fails the cast.
            switch ((MW_StreamPageCmd)Enum.Parse(typeof(MW_StreamPageCmd), (string)parameter, true))
            {
                case MW_StreamPageCmd.OPEN:
                    // Guards PageThreadInit so it runs only while tPage is null.
                    if (tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MW_Light_Mode = 3;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MW_StreamPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is written at -1, since that would index fastConnList out of range.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;
                // The literal 3 is the same value OPEN puts in MW_Light_Mode. Column 2 and the
                // columns past 5 are left as the row held them.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 3;
                // The speed goes low byte first: 0x0102 would give 0x02 in byte 4 and 0x01 in byte
                // 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Advances writeAddr and wraps it at 512, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

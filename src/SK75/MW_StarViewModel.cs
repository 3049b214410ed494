/*
 * Edits the star speed kept in NavigationViewModel.Instance.mixWheel.star and, while the page is
 * open, writes it into one row of the connected device's send buffer. OPEN sets up the page thread
 * once, sets MW_Light_Mode to 4 and bumps newTaskID. PageThread_Proc writes the fixed header
 * bytes, mode 4 and the two speed bytes, then moves writeAddr to the next row.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.SK75
{
    /// <summary>
    /// 星光
    /// </summary>
    public class MW_StarViewModel : ViewModelBase
    {
        private static MW_StarViewModel _theInstance = null;
        /// <summary>
        /// Built on the first get. Setting null lets the next get build a fresh instance.
        /// </summary>
        public static MW_StarViewModel Instance
        {
            get { if (_theInstance == null) _theInstance = new MW_StarViewModel(); return _theInstance; }
            set { _theInstance = value; }
        }

        /// <summary>
        /// 点速度
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixWheel.star.speed1; }
            set
            {
                // A new speed is stored only when it differs, and only then bumps newTaskID. The
                // byte cast keeps the low eight bits, so 256 would become 0.
                if (NavigationViewModel.Instance.mixWheel.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixWheel.star.speed1 = (byte)value;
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
            // Case-insensitive parse. An unknown command name throws from Enum.Parse, and a
            // parameter that is not a string fails the cast.
            switch ((MW_StarPageCmd)Enum.Parse(typeof(MW_StarPageCmd), (string)parameter, true))
            {
                case MW_StarPageCmd.OPEN:
                    // Later OPENs find tPage already set, so they skip PageThreadInit and only set
                    // mre.
                    if (tPage == null)
                    {
                        base.PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MW_Light_Mode = 4;
                    newTaskID++;
                    this.IsEnabled = true;
                    break;
                case MW_StarPageCmd.CLOSE:
                    mre.Reset();
                    this.IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // The write is skipped at -1, which would index fastConnList out of range.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x10;
                // The literal 4 matches the MW_Light_Mode set on OPEN. Column 2 and the columns
                // past 5 keep whatever the row already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 4;
                // Low byte first: a speed of 0x00C8 gives 0xC8 in byte 4 and 0x00 in byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StarSpeed >> 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);
                // Steps to the next of 512 rows, so after row 511 the next write goes to row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

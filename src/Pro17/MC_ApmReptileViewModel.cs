/*
 * Backs the APM reptile lighting page. ApmReptileSpeed, ApmReptileColor and IsCustomRGB read and
 * write NavigationViewModel.Instance.mixCircle.apm_reptile. PageThread_Proc packs those values
 * into the current row of the connected device's sendBuf ring. The Loaded command issues OPEN,
 * which starts the page thread the first time, sets mre, switches MC_Mode to APM_REPTILE and bumps
 * newTaskID. CLOSE resets mre and disables the page. A setter that changes stored data also bumps
 * newTaskID.
 */
using System;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro17
{
    public class MC_ApmReptileViewModel : Helpers.ViewModelBase
    {
        private static MC_ApmReptileViewModel instance = null;
        /// <summary>
        /// Created on first get. Assigning a new instance replaces it, and assigning null makes the
        /// next get build a fresh one.
        /// </summary>
        public static MC_ApmReptileViewModel Instance //单列
        {
            get
            {
                if (instance == null) { instance = new MC_ApmReptileViewModel(); }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #region 构造函数
        public MC_ApmReptileViewModel()
        {

        }
        #endregion 构造函数

        //-----------------------------------------------------------------------
        #region 页面属性
        public int ApmReptileSpeed
        {
            // The cast to ushort wraps large ints: 70000 is stored as 4464. The increment happens
            // only when the stored speed actually changes.
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        public SolidColorBrush ApmReptileColor
        {
            // Each get builds a new brush from the stored r, g and b. Color.FromRgb makes the
            // colour fully opaque, so alpha is never kept.
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b)); }
            set
            {
                // Only R, G and B are compared, so a brush that differs only in alpha changes
                // nothing. value must not be null, because its Color is read before any check.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R || NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G || NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            set
            {
                // Unlike the speed and colour setters, this setter bumps newTaskID even when the
                // same byte is written again.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }

        #endregion 页面属性

        //-----------------------------------------------------------------------------
        #region 事件响应
        #region Load卸载
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        #endregion Load卸载

        #region 页命令
        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // Matching is case-insensitive. An unknown name throws ArgumentException, and a
            // parameter that is not a string throws InvalidCastException.
            MC_ApmReptilePageCmd pageCmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);

            switch (pageCmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    //启动线程
                    if (tPage == null) PageThreadInit(30);
                    // The page thread is created only when tPage is null, so repeated OPENs share
                    // one thread. This Set pairs with the Reset in CLOSE.
                    mre.Set();

                    // This runs on every OPEN, so reopening the page selects this mode again on
                    // the shared navigation model.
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

        //线程方法
        public override void PageThread_Proc()
        {
            // A conn_index of -1 skips the whole row, and writeAddr does not advance.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                // Columns 0, 1 and 3 hold fixed bytes. Column 3 is 0x09 here, where the gradient,
                // stream and blink pages use 0x01, 0x02 and 0x08.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x09;
                // Little-endian speed: 1000 (0x03E8) gives 0xE8 in column 4 and 0x03 in column 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);

                // Columns 8 to 11 hold the custom-colour flag and then R, G and B. Each colour
                // byte comes from a separate get of ApmReptileColor, which builds a new brush each
                // time.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ApmReptileColor.Color.B;

                // The ring has 512 rows. Incrementing from 511 gives 512, and the modulo wraps it
                // to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion 页命令

        #endregion 事件响应
    }
}

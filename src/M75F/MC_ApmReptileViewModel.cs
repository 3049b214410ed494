/*
 * Holds the speed, custom-colour flag and RGB colour of the reptile lighting mode and, while the
 * page is open, queues them as one row of the connected device's send ring. All three values live
 * in the shared mixCircle.apm_reptile record rather than in this model. The setters bump newTaskID
 * after a change, and OPEN bumps it too after it switches MC_Mode to APM_REPTILE. The page
 * lifecycle matches the gradient model: OPEN calls PageThreadInit(30) only while tPage is null and
 * sets mre, CLOSE resets mre, and PageThread_Proc writes the row and advances writeAddr.
 */
using System;
using System.Windows.Media;
using RenraDex.Helpers;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace RenraDex.Keyboard.M75F
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        //单例
        private static MC_ApmReptileViewModel _instance = null;

        /// <summary>
        /// The getter creates the model on first read, and the setter replaces whatever later reads
        /// return.
        /// </summary>
        public static MC_ApmReptileViewModel Instance
        {
            get { if (_instance == null) { _instance = new MC_ApmReptileViewModel(); } return _instance; }
            set { _instance = value; }
        }

        /// <summary>
        /// Stored as a ushort, so the cast wraps -1 to 65535. The setter bumps newTaskID only when
        /// the stored value differs from the int passed in.
        /// </summary>
        public int ApmReptileSpeed
        {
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

        /// <summary>
        /// Each read builds a new brush from the r, g and b bytes, and Color.FromRgb fixes alpha at
        /// 255. The setter compares and copies only R, G and B, so a brush that differs only in
        /// alpha changes nothing and does not bump newTaskID.
        /// </summary>
        public SolidColorBrush ApmReptileColor
        {
            get { return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b)); }
            set
            {
                if ((NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R) || (NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G) || (NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;

                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// Unlike the speed and colour setters, this setter bumps newTaskID on every assignment,
        /// even when the value does not change.
        /// </summary>
        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            set
            {
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;

            }
        }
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
            // Parsing ignores case, so "open" selects OPEN. A string that names no member throws
            // ArgumentException.
            MC_ApmReptilePageCmd new_pageCmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);
            switch (new_pageCmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // PageThreadInit is called only while tPage is null, so reopening the page
                    // does not create a second page thread from here.
                    if (tPage == null) { PageThreadInit(30); }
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
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                // Byte 3 holds 0x09 here, against 0x01 in the gradient row. This method does not
                // write bytes 2, 6 or 7.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)0x09;

                // The speed goes out little-endian: 258 (0x0102) gives 0x02 in byte 4 and 0x01 in
                // byte 5.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(ApmReptileSpeed);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);

                // The flag goes in byte 8 and the colour in bytes 9 to 11. Each of the three
                // colour reads builds a fresh brush from the current r, g and b fields.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (ApmReptileColor.Color.R);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (ApmReptileColor.Color.G);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (ApmReptileColor.Color.B);

                // writeAddr moves on only after every byte of the row is written and wraps from
                // 511 to 0. With conn_index at -1, neither the row nor writeAddr is touched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Drives the APM reptile lighting mode: speed, colour and the IsCustomRGB flag all read and write
 * NavigationViewModel.Instance.mixCircle.apm_reptile directly, and each setter increments
 * newTaskID. OPEN starts the page thread while tPage is still null, sets mre, selects APM_REPTILE
 * as MC_Mode and increments newTaskID; CLOSE resets mre. PageThread_Proc packs the mode byte,
 * speed, flag and colour into one row of the connected device's send ring and advances its write
 * index.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Controls;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Schema;
using System.Windows.Input.StylusPlugIns;

namespace RenraDex.Keyboard.SK87
{
    public class MC_ApmReptileViewModel : ViewModelBase
    {
        #region

        private static MC_ApmReptileViewModel _Instance = null;

        #endregion

        #region 构造

        /// <summary>
        /// Created on the first get and reused afterwards; the setter lets another instance take
        /// its place.
        /// </summary>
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

        #region 属性

        /// <summary>
        /// ApmReptileSpeed 属性
        /// </summary>
        public int ApmReptileSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.speed1; }
            set
            {
                // newTaskID moves only when the speed really changes. The cast keeps only the low
                // 16 bits: 70000 is stored as 4464, and -1 as 65535.
                if (NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        /// <summary>
        /// ApmReptileColor 属性
        /// </summary>

        public SolidColorBrush ApmReptileColor
        {
            // Each get builds a new brush from the stored r, g and b, so callers never hold the
            // stored state, and Color.FromRgb always gives full alpha.
            get
            {
                return new SolidColorBrush(Color.FromRgb(NavigationViewModel.Instance.mixCircle.apm_reptile.r, NavigationViewModel.Instance.mixCircle.apm_reptile.g, NavigationViewModel.Instance.mixCircle.apm_reptile.b));
            }
            set
            {
                // Only red, green and blue are compared and stored; a brush that differs only in
                // alpha or opacity changes nothing and leaves newTaskID alone.
                if ((NavigationViewModel.Instance.mixCircle.apm_reptile.r != value.Color.R)
                    || (NavigationViewModel.Instance.mixCircle.apm_reptile.g != value.Color.G)
                    || (NavigationViewModel.Instance.mixCircle.apm_reptile.b != value.Color.B))
                {
                    NavigationViewModel.Instance.mixCircle.apm_reptile.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.apm_reptile.b = value.Color.B;
                    newTaskID++;
                }
            }
        }
        /// <summary>
        /// IsCustomRGB 属性
        /// </summary>

        public byte IsCustomRGB
        {
            get { return NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB; }
            set
            {
                // Unlike the speed and colour setters, this one increments newTaskID on every
                // write, even when the value is unchanged.
                NavigationViewModel.Instance.mixCircle.apm_reptile.isCustomRGB = value;
                newTaskID++;
            }
        }
        #endregion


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
            // Parsing ignores case, so "open" and "OPEN" both match; a parameter that is not a
            // string, or that names no member, throws before the switch.
            MC_ApmReptilePageCmd cmd = (MC_ApmReptilePageCmd)Enum.Parse(typeof(MC_ApmReptilePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MC_ApmReptilePageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so a later OPEN reuses
                    // what the first one set up.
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
            // With conn_index at -1 no device is selected and no row is written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;
                // Byte 3 carries the mode value 0x09; the gradient, stream and blink view models
                // put 0x01, 0x02 and 0x08 in the same slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x09;
                // Speed goes out low byte first: 300 (0x012C) puts 0x2C here and 0x01 in the next
                // byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)ApmReptileSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(ApmReptileSpeed >> 8);
                // Byte 8 carries the IsCustomRGB flag, and bytes 9 to 11 carry red, green and
                // blue.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                // Each channel read calls the ApmReptileColor getter again, building a fresh brush
                // from the stored r, g and b.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = this.ApmReptileColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = this.ApmReptileColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = this.ApmReptileColor.Color.B;
                // Incrementing and then taking the remainder keeps writeAddr in 0 to 511, so row
                // 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

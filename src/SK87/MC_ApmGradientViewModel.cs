/*
 * Drives the APM gradient lighting mode of the mixed circle. StreamSpeed reads and writes speed1
 * of NavigationViewModel.Instance.mixCircle.apmGradient directly, so this view model keeps no copy
 * of its own. Opening the page starts the page thread once, sets mre, selects APM_GRADIENT as
 * MC_Mode and increments newTaskID; closing resets mre. PageThread_Proc writes one row, holding
 * the mode byte and the speed, into the connected device's send ring.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Schema;
using System.Windows.Input.StylusPlugIns;

namespace RenraDex.Keyboard.SK87
{
    public class MC_ApmGradientViewModel : ViewModelBase
    {
        #region

        private static MC_ApmGradientViewModel _Instance = null;

        #endregion

        #region 构造

        /// <summary>
        /// Created on the first get and reused afterwards; the setter lets another instance take
        /// its place.
        /// </summary>
        public static MC_ApmGradientViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmGradientViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        #region 属性

        /// <summary>
        /// StreamSpeed 属性
        /// </summary>

        public int StreamSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.apmGradient.speed1; }
            set
            {
                // newTaskID moves only when the value really changes, so writing the same speed
                // leaves it alone. The cast keeps only the low 16 bits: 70000 is stored as 4464,
                // and -1 as 65535.
                if (NavigationViewModel.Instance.mixCircle.apmGradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmGradient.speed1 = (ushort)value;
                    newTaskID++;
                }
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
            MC_ApmGradientPageCmd cmd = (MC_ApmGradientPageCmd)Enum.Parse(typeof(MC_ApmGradientPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MC_ApmGradientPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so a later OPEN reuses
                    // what the first one set up.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmGradientPageCmd.CLOSE:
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
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x01;
                // Speed goes out low byte first: 300 (0x012C) puts 0x2C here and 0x01 in the next
                // byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);
                // Incrementing and then taking the remainder keeps writeAddr in 0 to 511, so row
                // 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

/*
 * Drives the APM stream lighting mode of the mixed circle. StreamSpeed reads and writes speed1 of
 * NavigationViewModel.Instance.mixCircle.apmStream directly. OPEN starts the page thread if tPage
 * is null, sets mre, selects APM_STREAM as MC_Mode and increments newTaskID; CLOSE resets mre.
 * PageThread_Proc writes the mode byte and speed into one row of the connected device's send ring
 * and moves its write index on.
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
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        #region

        private static MC_ApmStreamViewModel _Instance = null;

        #endregion

        #region 构造

        /// <summary>
        /// Created on the first get and reused afterwards; the setter lets another instance take
        /// its place.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MC_ApmStreamViewModel();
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
            get { return NavigationViewModel.Instance.mixCircle.apmStream.speed1; }
            set
            {
                // newTaskID moves only on a real change. The cast keeps only the low 16 bits:
                // 70000 is stored as 4464, and -1 as 65535.
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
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
            // Parsing ignores case; a parameter that is not a string, or that names no member,
            // throws before the switch.
            MC_ApmStreamPageCmd cmd = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // PageThreadInit(30) runs only while tPage is null, so a later OPEN reuses
                    // what the first one set up.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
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
                // Byte 3 carries the mode value 0x02, where the gradient view model writes 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 0x02;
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

/*
 * Exposes the speed of one lighting mode, stored in
 * NavigationViewModel.Instance.mixCircle.apmStream, and pushes it into the connected device's
 * outgoing buffer while the page is open. OPEN creates the page thread once, sets mre, selects
 * APM_STREAM as MC_Mode and enables the page. CLOSE resets mre and disables it. Each
 * PageThread_Proc call writes one row with mode code 2 and the speed, then steps the ring index.
 */
using RenraDex.Helpers;
using System;
using static RenraDex.Helpers.Functions;
using namResource = RenraDex.Properties.Resources;

namespace RenraDex.Keyboard.Pro64
{
    public class MC_ApmStreamViewModel : ViewModelBase
    {
        private static MC_ApmStreamViewModel instance;
        #region UI对象

        #endregion


        /// <summary>
        /// The instance is created on the first get without a lock. The setter can swap or clear
        /// it.
        /// </summary>
        public static MC_ApmStreamViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MC_ApmStreamViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        public int StreamSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.apmStream.speed1;
            }

            set
            {
                // The int is compared before narrowing to ushort, so values outside 0 to 65535
                // wrap when stored, for example 65536 becomes 0.
                if (NavigationViewModel.Instance.mixCircle.apmStream.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.apmStream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        #region UI Functions

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(Functions.Keys.INIT);
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MC_ApmStreamPageCmd member,
            // case-insensitively, or Enum.Parse throws. Members other than OPEN and CLOSE fall to
            // default.
            MC_ApmStreamPageCmd s = (MC_ApmStreamPageCmd)Enum.Parse(typeof(MC_ApmStreamPageCmd), (string)parameter, true);
            switch (s)
            {
                case MC_ApmStreamPageCmd.OPEN:
                    // A second OPEN finds tPage set and does not create another thread.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.APM_STREAM;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_ApmStreamPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 流程线程

        public override void PageThread_Proc()
        {
            // Without a selected connection (conn_index -1), this call queues nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 2;
                // The speed goes little-endian into bytes 4 and 5: 258 (0x0102) writes 0x02 then
                // 0x01. Byte 2 and the bytes after 5 are untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StreamSpeed >> 8);

                // The increment followed by % 512 keeps writeAddr within 0 to 511, so row 511 is
                // followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #endregion

    }
}

/*
 * Backs the gradient lighting page, where GradientSpeed reads and writes the gradient entry of the
 * shared NavigationViewModel.Instance.mixCircle. Opening the page starts or releases its page
 * thread, sets MC_Mode to GRADIENT and bumps newTaskID; closing resets mre and disables the page.
 * PageThread_Proc writes a frame holding the mode and speed into the current row of the connected
 * device's send buffer, then advances the row.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Web;

namespace RenraDex.Keyboard.GD64S
{
    public class MC_GradientViewModel : ViewModelBase
    {
        static MC_GradientViewModel instance;
        /// <summary>
        /// Created lazily on first read; the setter replaces the shared instance.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_GradientViewModel();
                }
                return MC_GradientViewModel.instance;
            }
            set
            {
                MC_GradientViewModel.instance = value;
            }
        }

        /// <summary>
        /// The int is cast to ushort, so 65536 is stored as 0. Only a changed value bumps
        /// newTaskID.
        /// </summary>
        public int GradientSpeed
        {
            get
            {
                return NavigationViewModel.Instance.mixCircle.gradient.speed1;
            }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.gradient.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }

        #region 页面通用命令
        /// <summary>
        /// 页面切换时发送报文
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(GD64S.RedundanceEnum.SYNC_DELAY);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Needs a string naming a MC_GradientPageCmd member, in any letter case; anything else
            // throws before the switch.
            MC_GradientPageCmd cmd = (MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MC_GradientPageCmd.OPEN:
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    // PageThread_Proc copies MC_Mode into offset 3. A frame therefore carries
                    // GRADIENT only while no other page has changed MC_Mode since this line ran.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                    newTaskID++;
                    IsEnabled = true;
                    break;
                case MC_GradientPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Nothing is queued while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // initheader
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                // The other mode pages write a constant here, but this page takes the low byte of
                // the shared MC_Mode.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)NavigationViewModel.Instance.MC_Mode;
                //break_0info
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed);                                                 //速度(低位在前4)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((GradientSpeed) >> 8);  //速度(高位在后5)

                // The row index wraps at 512, so after row 511 the next frame lands in row 0.
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

    }
}

/*
 * Drives the stream lighting page: StreamSpeed reads and writes the stream speed in
 * NavigationViewModel.Instance.mix_enter and bumps newTaskID on a real change. OPEN starts the
 * page thread if tPage is null, sets mre, sets ME_Mode to 2 and enables the page; CLOSE resets mre
 * and disables it. PageThread_Proc writes the mode and speed into the next row of the selected
 * connection's 512-row send ring.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.BraveRel
{
    public class ME_StreamViewModel : Helpers.ViewModelBase
    {
        #region 循环绑定
        private static ME_StreamViewModel _instance;
        public static ME_StreamViewModel Instance
        {
            get { return _instance ?? (_instance = new ME_StreamViewModel()); }
            set { _instance = value; }
        }
        #endregion

        #region 绑定属性
        /// <summary>
        /// Stored as a ushort, so values are truncated on write, e.g. 65537 stores 1; an equal
        /// value leaves newTaskID unchanged.
        /// </summary>
        public int StreamSpeed
        {
            get => NavigationViewModel.Instance.mix_enter.stream.speed1;
            set
            {
                if (NavigationViewModel.Instance.mix_enter.stream.speed1 != value)
                {
                    NavigationViewModel.Instance.mix_enter.stream.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }
        #endregion

        #region Page命令相关
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(PageCommand.CPage_Default);
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; the parameter must be a string naming an ME_StreamPageCmd
            // member, or the cast or Enum.Parse throws.
            ME_StreamPageCmd cmd = (ME_StreamPageCmd)Enum.Parse(typeof(ME_StreamPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case ME_StreamPageCmd.OPEN:
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }

                    mre.Set();

                    // ME_Mode is set to 2 here, where the breath page sets 1.
                    NavigationViewModel.Instance.ME_Mode = 2;
                    this.newTaskID++;

                    IsEnabled = true;
                    break;
                case ME_StreamPageCmd.CLOSE:
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped entirely when conn_index is -1; only bytes 0 to 4 of the row are written,
            // and the rest keep their previous contents.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NavigationViewModel.Instance.mix_enter.mode;

                // Little-endian speed: 1000 gives byte 3 = 232 and byte 4 = 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)StreamSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(StreamSpeed >> 8);

                // The slot advances only after the row is complete, and 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}

/*
 * Maps a speed-only page onto the gradient record in NavigationViewModel.Instance.mixCircle. OPEN
 * starts the page thread on first use, sets mre, sets MC_Mode to GRADIENT and enables the page;
 * CLOSE resets mre and disables it. PageThread_Proc queues a send-buffer row followed by the
 * speed, and its byte 3 is read from MC_Mode at send time rather than fixed.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public class MC_GradientViewModel : ViewModelBase
    {
        private static MC_GradientViewModel _instance;
        /// <summary>
        /// A lazy singleton with a replaceable backing field; null is rebuilt on the next get.
        /// </summary>
        public static MC_GradientViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MC_GradientViewModel();

                return _instance;
            }
            set { _instance = value; }
        }
        /// <summary>
        /// The UInt16 cast wraps values past 65535; for example, 65540 stores 4. newTaskID moves
        /// only on an actual change.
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
                    NavigationViewModel.Instance.mixCircle.gradient.speed1 = (UInt16)value;
                    ++newTaskID;
                }
            }
        }

        #region Func
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(((int)NaviEnum.MC_Gradient).ToString());
        }

        //子界面指令
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // A case-insensitive parse that also takes digit strings; values other than OPEN and
            // CLOSE do nothing.
            switch ((MC_GradientPageCmd)Enum.Parse(typeof(MC_GradientPageCmd), (string)parameter, true))
            {
                case MC_GradientPageCmd.OPEN:
                    {
                        // tPage survives CLOSE, so only the first OPEN creates the thread.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.GRADIENT;
                        ++newTaskID;

                        IsEnabled = true;
                    }
                    break;
                case MC_GradientPageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
            }
        }
        #endregion Func

        #region Others
        public override void PageThread_Proc()
        {
            // Skipped when conn_index is -1; only bytes 0, 1, 3, 4 and 5 of the row are written.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0B;

                // The other effect pages put a fixed value in byte 3, but here it follows the
                // shared MC_Mode. So if another page later sets MC_Mode, rows queued here carry
                // that mode too.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(NavigationViewModel.Instance.MC_Mode);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(GradientSpeed);
                // Low byte, then high: 2048 (0x0800) gives 0x00 and then 0x08.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(GradientSpeed >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                // Keeps writeAddr within 0 to 511 by wrapping 512 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion Others
    }
}

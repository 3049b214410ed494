/*
 * Edits only the speed of the star lighting mode. The speed is kept in
 * NavigationViewModel.Instance.mixCircle.star, and a change bumps the inherited newTaskID counter.
 * Opening the page starts the page thread once, resumes it and selects STAR as MC_Mode, while
 * closing pauses it. PageThread_Proc writes mode and speed into the active connection's send ring;
 * no colour bytes are set.
 */
using Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RenraDex.Keyboard.MOON65
{
    public class MC_StarViewModel : ViewModelBase
    {
        #region --- NotifyProperty definitions ---
        /// <summary>
        /// Stays null until Instance is read or assigned.
        /// </summary>
        private static MC_StarViewModel instance = null;

        /// <summary>
        /// Builds on first read; assigning replaces the shared instance.
        /// </summary>
        public static MC_StarViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MC_StarViewModel();
                }
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Changes only when the value differs. Cast to ushort, so 65537 is stored as 1.
        /// </summary>
        public int StarSpeed
        {
            get { return NavigationViewModel.Instance.mixCircle.star.speed1; }
            set
            {
                if (NavigationViewModel.Instance.mixCircle.star.speed1 != value)
                {
                    NavigationViewModel.Instance.mixCircle.star.speed1 = (ushort)value;
                    newTaskID++;
                }
            }
        }


        #endregion

        #region --- Page Init ---
        /// <summary>
        /// Loading the page runs the OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute(mc_star_page_cmd.OPEN.ToString()); }

        public override bool PageCmd_CanExecute(object parameter) { return true; }
        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is matched ignoring case. An unknown name makes Enum.Parse
            // throw ArgumentException.
            switch ((mc_star_page_cmd)Enum.Parse(typeof(mc_star_page_cmd), (string)parameter, true))
            {
                case mc_star_page_cmd.OPEN:
                    // The thread is created once and reused by later opens.
                    if (tPage == null) PageThreadInit(30);      //如果子线程尚未初始化，首先初始化子线程
                    mre.Set();                                  //子线程假死恢复
                    // CLOSE does not change MC_Mode.
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.STAR; newTaskID++;
                    IsEnabled = true;
                    break;
                case mc_star_page_cmd.CLOSE:
                    mre.Reset();                                //子线程假死开始
                    IsEnabled = false;
                    break;
            }
        }

        public override void PageThread_Proc()
        {
            // Skipped while conn_index is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Only bytes 0, 1, 3, 4 and 5 of the row are written; the rest keep their earlier
                // contents.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)MC_MODE_CMD.STAR;

                // Low byte first: 260 becomes 4 then 1.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)StarSpeed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(StarSpeed >> 8);

                // Index wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion
    }
}
